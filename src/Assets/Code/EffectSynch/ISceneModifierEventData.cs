namespace Assets.Code.EffectSynch
{
    /// <summary>
    /// The data a scene modifier event hands to the processor of its modifier type.
    /// </summary>
    public interface ISceneModifierEventData
    {
    }
}
