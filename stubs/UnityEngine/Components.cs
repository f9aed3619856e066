// Stand-in for the Unity engine's built-in components and assets (UnityEngine, UnityEngine.UI,
// UnityEngine.VFX): camera, light, renderer and material, animator, UI, audio, and the GPU side.
// Nothing is drawn or heard: each keeps what it is given. Only the members this project calls, and
// the engine's own readers of them, are here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// Any Camera on an active object counts here, whatever its tag, unlike Unity, which
        /// returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindFirstObjectByType<Camera>();
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; }
    }

    public class Renderer : Component
    {
        public Material material { get; set; } = new Material();
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) => _colors[name] = value;
        public Color GetColor(string name) => _colors.GetValueOrDefault(name);
    }

    public class Animator : Behaviour
    {
        private string _state;

        /// <summary>
        /// The state switches at once and the transition length is ignored, unlike Unity, where the
        /// current state changes only after the cross-fade.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => _state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(_state);
    }

    public record struct AnimatorStateInfo(string state)
    {
        public bool IsName(string name) => state == name;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    public class AudioClip : Object
    {
        private float[] _data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, _data, offsetSamples * channels, Math.Min(data.Length, _data.Length - offsetSamples * channels));
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Copy(_data, offsetSamples * channels, data, 0, Math.Min(data.Length, _data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        // A playing source's time follows the frames and it stops at the end of its clip.
        internal void Advance(float deltaTime)
        {
            if (isPlaying && (time += deltaTime) >= clip.length)
            {
                Stop();
            }
        }
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                _ids[name] = id = _ids.Count;
            }
            return id;
        }
    }

    public class GraphicsBuffer
    {
        public enum Target
        {
            Structured
        }

        private bool _released;

        public GraphicsBuffer(Target target, int count, int stride)
        {
            this.count = count;
            this.stride = stride;
        }

        public int count { get; }
        public int stride { get; }

        public void Release() => _released = true;
        public bool IsValid() => !_released;
    }

    /// <summary>
    /// The stand-in has no shader compiler: whoever makes one hands in its kernel, which Dispatch runs
    /// with the thread-group counts.
    /// </summary>
    public class ComputeShader : Object
    {
        private readonly Action<int, int, int> _kernel;

        public ComputeShader(Action<int, int, int> kernel = null)
        {
            _kernel = kernel;
        }

        /// <summary>
        /// SetBuffer and SetInts store nothing here, unlike Unity, which binds them for the next
        /// dispatch.
        /// </summary>
        public void SetBuffer(int kernelIndex, int nameID, GraphicsBuffer buffer)
        {
        }

        public void SetInts(int nameID, params int[] values)
        {
        }

        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
            _kernel?.Invoke(threadGroupsX, threadGroupsY, threadGroupsZ);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color { get; set; }
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, GraphicsBuffer> _buffers = new Dictionary<string, GraphicsBuffer>();

        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.GetValueOrDefault(name);
        public void SetGraphicsBuffer(string name, GraphicsBuffer buffer) => _buffers[name] = buffer;
        public bool HasGraphicsBuffer(string name) => _buffers.ContainsKey(name);
    }
}
