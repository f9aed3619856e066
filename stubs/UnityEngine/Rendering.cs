// Stand-in for the Unity engine's volume framework (UnityEngine.Rendering) and the High Definition
// render pipeline's post-processing components (UnityEngine.Rendering.HighDefinition). Nothing is
// rendered: the components only hold their parameters. Only the members this project calls are here.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public VolumeProfile sharedProfile;
    }

    public class VolumeProfile : ScriptableObject
    {
        private readonly List<VolumeComponent> _components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent, new()
        {
            var component = new T();
            _components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = _components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public class FloatParameter
    {
        public FloatParameter(float value)
        {
            this.value = value;
        }

        public float value { get; set; }

        public void Override(float x) => value = x;
    }
}

namespace UnityEngine.Rendering.HighDefinition
{
    public class Exposure : VolumeComponent
    {
        public FloatParameter fixedExposure = new FloatParameter(0);
    }

    public class ChromaticAberration : VolumeComponent
    {
        public FloatParameter intensity = new FloatParameter(0);
    }

    public class Bloom : VolumeComponent
    {
        public FloatParameter intensity = new FloatParameter(0);
        public FloatParameter scatter = new FloatParameter(0);
    }
}
