using UnityEngine.Rendering;

namespace Assets.Code.EffectSynch
{
    /// <summary>
    /// The directional glitch post effect's settings; its shader belongs to the render pipeline.
    /// </summary>
    class DirectionalGlitch : VolumeComponent
    {
        public FloatParameter intensity = new FloatParameter(0);
    }
}
