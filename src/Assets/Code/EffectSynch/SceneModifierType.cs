/*
 * Post-effect settings a scene modifier can change: exposure, aberration, bloom, glitch.
 */
namespace Assets.Code.EffectSynch
{
    enum SceneModifierType
    {
        ChangeExposure,
        ChangeChromaticAberrationStrength,
        ChangeBloomIntensity,
        ChangeBloomScatter,
        DirectionalGlitchIntensity
    }
}
