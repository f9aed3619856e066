/*
 * Runs the volume effects that scene modifier events start. Awake builds one processor per
 * modifier type over the same volume profile; a trigger hands a processor new data and restarts
 * its clock, and Update then drives each processor through activate, per-frame process and
 * deactivate as its own ShouldProcess check turns on and off. The manager is reached through a
 * lazily found singleton, which also supplies the rhythm data and audio source the event rules
 * read.
 */
using RhythmTool;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace Assets.Code.EffectSynch
{
    class SceneModifierManager : MonoBehaviour
    {
        [SerializeField] private Volume _volume;
        [SerializeField] private RhythmData _rhytmData;
        [SerializeField] private AudioSource _audioSource; 

        private Dictionary<SceneModifierType, SceneModifierProcessor> _modifierProcessors = new Dictionary<SceneModifierType, SceneModifierProcessor>();
        private Dictionary<SceneModifierType, bool> _wasProcessing = new Dictionary<SceneModifierType, bool>();

        /// <summary>
        /// Cached after the first lookup; if no manager exists the getter returns null and searches
        /// again on the next call.
        /// </summary>
        private static SceneModifierManager _instance;

        public static SceneModifierManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindFirstObjectByType<SceneModifierManager>();
                }
                return _instance;
            }
        }

        internal RhythmData GetRhythmData()
        {
            // A missing reference is only logged; the null is still returned to the caller.
            if (_rhytmData == null) 
            {
                Debug.LogError("RhythmData is not set");    
            }

            return _rhytmData;

        }

        internal AudioSource GetAudioSource()
        {
            if (_audioSource == null)
            {
                Debug.LogError("AudioSource is not set");
            }

            return _audioSource;

        }

        private void Awake()
        {
            // Processors change components of the volume's shared profile, the profile asset
            // itself, so the changes reach every volume that uses it.
            _modifierProcessors.Add(SceneModifierType.ChangeExposure, new ExposureSceneModifierProcessor(_volume));
            _modifierProcessors.Add(SceneModifierType.ChangeChromaticAberrationStrength, new ChromaticAberrationSceneModifierProcessor(_volume));
            // Both bloom processors receive this dictionary itself, not a snapshot, so each can
            // look up the other once Awake finishes, even though the scatter entry is added after
            // the intensity one.
            _modifierProcessors.Add(SceneModifierType.ChangeBloomIntensity, new BloomIntensitySceneModifierProcessor(_volume, _modifierProcessors));
            _modifierProcessors.Add(SceneModifierType.ChangeBloomScatter, new BloomScatterSceneModifierProcessor(_volume, _modifierProcessors));
            _modifierProcessors.Add(SceneModifierType.DirectionalGlitchIntensity, new DirectionalGlitchIntensitySceneModifierProcessor(_volume));
        }

        public void TriggerModifierEvent(SceneModifierType modifierType, ISceneModifierEventData data)
        {
            // Types without a processor are ignored.
            if (_modifierProcessors.ContainsKey(modifierType))
            {
                // Retriggering a running processor only restarts its clock; it stays active and
                // OnActivate is not called again.
                _modifierProcessors[modifierType].UpdateData(data);
            }
        }

        private void Update()
        {
            foreach (var processorPair in _modifierProcessors)
            {
                SceneModifierProcessor processor = processorPair.Value;

                // Per processor this is a two-state machine: OnActivate runs on the first frame
                // ShouldProcess is true, Process on every such frame, and OnDeactivate once on the
                // first frame it turns false.
                if (processor.ShouldProcess())
                {
                    if (!WasProcessing(processorPair.Key))
                    {
                        processor.OnActivate();

                        SetProcessing(processorPair.Key, true);
                    }

                    processor.Process();
                }
                else if (WasProcessing(processorPair.Key))
                {
                    // The final Process call ran on the last frame within the duration, so the
                    // component keeps that frame's value, not necessarily the curve's end value.
                    processor.OnDeactivate();
                    SetProcessing(processorPair.Key, false);
                }
            }
        }

        private void SetProcessing(SceneModifierType type, bool v)
        {
            if (!_wasProcessing.ContainsKey(type))
            {
                _wasProcessing.Add(type, v);
                return;
            }

            _wasProcessing[type] = v;
        }

        /// <summary>
        /// Unknown types are recorded as not processing on first query, so the map fills as types
        /// are seen.
        /// </summary>
        private bool WasProcessing(SceneModifierType type)
        {
            if (_wasProcessing.ContainsKey(type))
            {
                return _wasProcessing[type];
            }
            else
            {
                _wasProcessing.Add(type, false);
                return false;
            }
        }
    }

    abstract class SceneModifierProcessor
    {
        /// <summary>
        /// Holds the data of the latest trigger and the Time.time it arrived; null until the first
        /// trigger, so ShouldProcess stays false until then.
        /// </summary>
        protected ISceneModifierEventData _data;
        protected float _lastDataUpdateTime;

        public abstract void Process();
        public abstract void OnActivate();
        public abstract void OnDeactivate();
        public abstract bool ShouldProcess();

        public void UpdateData(ISceneModifierEventData data)
        {
            _data = data;
            _lastDataUpdateTime = Time.time;
        }
    }

    abstract class CurveValueSceneModifierProcessor : SceneModifierProcessor
    {
        private bool _wasProcessing;

        protected float GetCurrentValue()
        {
            if (_data is FloatAdjustmentSceneModifierEventData floatData)
            {
                // Example: MinValue 0, MaxValue 2, Duration 0.5, 0.25 seconds after the trigger
                // gives 0.5 on the curve's time axis; a linear curve then yields Lerp(0, 2, 0.5) =
                // 1. Curve outputs outside 0 to 1 are clamped by Mathf.Lerp.
                var normalizedTimeValue = Mathf.Clamp01((Time.time - _lastDataUpdateTime) / floatData.Duration);

                return Mathf.Lerp(floatData.MinValue, floatData.MaxValue, floatData.Curve.Evaluate(normalizedTimeValue));
            }

            // Any other data type yields 0.
            return 0;
        }

        public override bool ShouldProcess()
        {

            if (_data is FloatAdjustmentSceneModifierEventData floatData)
            {
                // Inclusive: a processor runs for Duration seconds after its latest trigger,
                // including a frame at exactly Duration.
                if(Time.time - _lastDataUpdateTime <= floatData.Duration) return true; 
            }

            return false;
        }
    }


    class ExposureSceneModifierProcessor : CurveValueSceneModifierProcessor
    {
        private Exposure _exposure;

        public ExposureSceneModifierProcessor(Volume volume)
        {
            // TryGet leaves the field null when the profile has no such component, and every
            // method below then does nothing.
            volume.sharedProfile.TryGet(out _exposure);
        }

        public override void Process()
        {
            var currentValue = GetCurrentValue();

            if (_exposure != null)
            {
                // Override sets the parameter's override flag along with the value, so the
                // profile's value is used whenever the component is active.
                _exposure.fixedExposure.Override(currentValue);
            }
        }

        public override void OnActivate()
        {
            if (_exposure != null)
            {
                // Activation toggles the whole component, so outside a run it has no effect even
                // though its last overridden value remains in the profile.
                _exposure.active = true;
            }
        }

        public override void OnDeactivate()
        {
            if (_exposure != null)
            {
                _exposure.active = false;
            }
        }
    }

    class ChromaticAberrationSceneModifierProcessor : CurveValueSceneModifierProcessor
    {
        private ChromaticAberration _chromaticAberration;

        public ChromaticAberrationSceneModifierProcessor(Volume volume)
        {
            volume.sharedProfile.TryGet(out _chromaticAberration);
        }

        public override void Process()
        {
            if (_chromaticAberration != null)
            {
                _chromaticAberration.intensity.Override(GetCurrentValue());
            }
        }

        public override void OnActivate()
        {
            if (_chromaticAberration != null)
            {
                _chromaticAberration.active = true;
            }
        }

        public override void OnDeactivate()
        {
            if (_chromaticAberration != null)
            {
                _chromaticAberration.active = false;
            }
        }
    }

    class BloomIntensitySceneModifierProcessor : CurveValueSceneModifierProcessor
    {
        private Bloom _bloom;
        private Dictionary<SceneModifierType, SceneModifierProcessor> _processors;

        public BloomIntensitySceneModifierProcessor(Volume volume, Dictionary<SceneModifierType, SceneModifierProcessor> processors)
        {
            // The intensity and scatter processors both toggle the active flag of the same Bloom
            // component, so each leaves it on while the other still runs.
            volume.sharedProfile.TryGet(out _bloom);
            _processors = processors;
        }

        public override void Process()
        {
            if (_bloom != null)
            {
                _bloom.intensity.Override(GetCurrentValue());
            }
        }

        public override void OnActivate()
        {
            if (_bloom != null)
            {
                _bloom.active = true;
            }
        }

        public override void OnDeactivate()
        {
            // Example: if intensity ends while scatter still runs, bloom stays on; when scatter
            // ends later, its own check finds intensity idle and turns bloom off.
            if (_bloom != null && !_processors[SceneModifierType.ChangeBloomScatter].ShouldProcess())
            {
                _bloom.active = false;
            }
        }
    }

    class BloomScatterSceneModifierProcessor : CurveValueSceneModifierProcessor
    {
        private Bloom _bloom;
        private Dictionary<SceneModifierType, SceneModifierProcessor> _processors;

        public BloomScatterSceneModifierProcessor(Volume volume, Dictionary<SceneModifierType, SceneModifierProcessor> processors)
        {
            volume.sharedProfile.TryGet(out _bloom);
            _processors = processors;
        }

        public override void Process()
        {
            if (_bloom != null)
            {
                _bloom.scatter.Override(GetCurrentValue());
            }
        }

        public override void OnActivate()
        {
            if (_bloom != null)
            {
                _bloom.active = true;
            }
        }

        public override void OnDeactivate()
        {
            if (_bloom != null && !_processors[SceneModifierType.ChangeBloomIntensity].ShouldProcess())
            {
                _bloom.active = false;
            }
        }
    }

    class DirectionalGlitchIntensitySceneModifierProcessor : CurveValueSceneModifierProcessor
    {
        private DirectionalGlitch _glitch;

        public DirectionalGlitchIntensitySceneModifierProcessor(Volume volume)
        {
            volume.sharedProfile.TryGet(out _glitch);
        }

        public override void Process()
        {
            if (_glitch != null)
            {
                _glitch.intensity.Override(GetCurrentValue());
            }
        }

        public override void OnActivate()
        {
            if (_glitch != null)
            {
                _glitch.active = true;
            }
        }

        public override void OnDeactivate()
        {
            if (_glitch != null)
            {
                _glitch.active = false;
            }
        }
    }
}
