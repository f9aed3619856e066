using UnityEngine.Rendering;

namespace Assets.Code.Demo
{
    /// <summary>
    /// The domain warp distortion post effect's settings; its shader belongs to the render pipeline.
    /// </summary>
    class DomainWarpDistort : VolumeComponent
    {
        public FloatParameter intensity = new FloatParameter(0);
        public FloatParameter blendFactor = new FloatParameter(1);
    }
}
