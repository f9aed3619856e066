/*
 * The audio feature, beat or onset, that sets off a scene modifier event.
 */
namespace Assets.Code.EffectSynch
{
    enum SceneModifierEventTrigger
    {
        OnAudioBeat,
        OnAudioOnset
    }
}
