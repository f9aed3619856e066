/*
 * Defines the configurable events that fire scene modifiers, the data they carry and the rules
 * that gate them. When an event receives its trigger it checks every rule, and only if all pass
 * does it hand its modifier type and data to the manager singleton, which animates the matching
 * volume effect. Rules compare a value read from the analyzed audio at the manager's audio
 * source's current playback time.
 */
using RhythmTool;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Code.EffectSynch
{

    [Serializable]
    abstract class SceneModifierEvent
    {
        public SceneModifierEventTrigger TriggerEvent;
        public ISceneModifierEventData EventData;

        protected abstract SceneModifierType ModifierType { get; }

        public void OnEventTriggered(SceneModifierEventTrigger triggerEvent)
        {
            // Repeats the trigger check done by the event set, so a call with another trigger does
            // nothing.
            if (triggerEvent != TriggerEvent) return;

            // All returns true on an empty list, so an event with no rules fires on every matching
            // trigger.
            bool allRulesMet = ModifierEventRules.All(rule => rule.IsRuleMet());

            if (allRulesMet)
            {
                // Each trigger restarts the effect for this type in the manager, replacing
                // whatever data it was running with.
                SceneModifierManager.Instance.TriggerModifierEvent(ModifierType, EventData);
            }
        }

        public List<SceneModifierEventRule> ModifierEventRules = new List<SceneModifierEventRule>();
    }

    [Serializable]
    class ExposureModifierEvent : SceneModifierEvent
    {
        protected override SceneModifierType ModifierType => SceneModifierType.ChangeExposure;

        /// <summary>
        /// Each concrete event creates float adjustment data, the only data type the curve
        /// processors read; any other data leaves them idle.
        /// </summary>
        public ExposureModifierEvent()
        {
            EventData = new FloatAdjustmentSceneModifierEventData();
        }
    }

    [SerializeField]
    class ChromaticAberrationModifierEvent : SceneModifierEvent
    {
        protected override SceneModifierType ModifierType => SceneModifierType.ChangeChromaticAberrationStrength;

        public ChromaticAberrationModifierEvent()
        {
            EventData = new FloatAdjustmentSceneModifierEventData();
        }
    }

    [SerializeField]
    class BloomIntensityModifierEvent : SceneModifierEvent
    {
        protected override SceneModifierType ModifierType => SceneModifierType.ChangeBloomIntensity;

        public BloomIntensityModifierEvent()
        {
            EventData = new FloatAdjustmentSceneModifierEventData();
        }
    }

    [SerializeField]
    class BloomScatterModifierEvent : SceneModifierEvent
    {
        protected override SceneModifierType ModifierType => SceneModifierType.ChangeBloomScatter;

        public BloomScatterModifierEvent()
        {
            EventData = new FloatAdjustmentSceneModifierEventData();
        }
    }

    [SerializeField]
    class DirectionGlitchIntensityModifierEvent : SceneModifierEvent
    {
        protected override SceneModifierType ModifierType => SceneModifierType.DirectionalGlitchIntensity;

        public DirectionGlitchIntensityModifierEvent()
        {
            EventData = new FloatAdjustmentSceneModifierEventData();
        }
    }

    [Serializable]
    public class FloatAdjustmentSceneModifierEventData : ISceneModifierEventData
    {
        /// <summary>
        /// MinValue and MaxValue are the outputs at curve values 0 and 1, Duration is the seconds
        /// the effect runs per trigger, and Curve maps the elapsed fraction to the blend.
        /// </summary>
        public float MinValue;
        public float MaxValue = 1f;
        public float Duration = 1f;
        public AnimationCurve Curve;
    }

    [Serializable]
    abstract class SceneModifierEventRule
    {
        public abstract bool IsRuleMet();
    }

   [Serializable]
    abstract class CompareValueBetweenSceneModifierEventRule : SceneModifierEventRule
    {
        public float MinValue;
        public float MaxValue;

        protected abstract float GetComparisonValue();

        public override bool IsRuleMet()
        {
            float value = GetComparisonValue();

            // Both bounds are inclusive: with 0 and 5, values 0 and 5 pass and 5.01 fails.
            return MinValue <= value && value <= MaxValue;
        }

        protected float GetAudioSourceTime()
        {
            // The result is the lookup time for every audio rule; the window and timestamp filters
            // below are all measured from it.
            return SceneModifierManager.Instance.GetAudioSource().time + 0.01f;
        }
    }

    [Serializable]
    abstract class CompareSceneModifierEventRule : SceneModifierEventRule
    {
        public enum ComparisonType
        {
            LessThan,
            LessThanOrEqual,
            Equal,
            GreaterThanOrEqual,
            GreaterThan
        }

        public ComparisonType Comparison;
        public float ComparisonValue;

        protected abstract float GetComparisonValue();

        public override bool IsRuleMet()
        {
            switch (Comparison)
            {
                case ComparisonType.LessThan:
                    return GetComparisonValue() < ComparisonValue;
                case ComparisonType.LessThanOrEqual:
                    return GetComparisonValue() <= ComparisonValue;
                case ComparisonType.Equal:
                    // Exact float equality, so a computed value only matches when it is exactly
                    // equal.
                    return GetComparisonValue() == ComparisonValue;
                case ComparisonType.GreaterThanOrEqual:
                    return GetComparisonValue() >= ComparisonValue;
                case ComparisonType.GreaterThan:
                    return GetComparisonValue() > ComparisonValue;
                default:
                    // An undefined enum value makes the rule fail.
                    return false;
            }
        }
    }

    [Serializable]
    class CompareAudioChromaModifierEventRule : CompareValueBetweenSceneModifierEventRule
    {
        /// <summary>
        /// Cleared and refilled on each evaluation rather than reallocated; the null check below
        /// recreates it if deserialization left it null.
        /// </summary>
        List<Chroma> _chromaValues = new List<Chroma>();

        protected override float GetComparisonValue()
        {
            Track<RhythmTool.Chroma> chromaTrack = SceneModifierManager.Instance.GetRhythmData().GetTrack<RhythmTool.Chroma>();

            if (_chromaValues == null) _chromaValues = new List<Chroma>(); 

            _chromaValues.Clear();

            var audioTime = GetAudioSourceTime();

            // Collects features from 1 second before to 0.1 seconds after the lookup time, then
            // keeps the last one returned at or before it.
            chromaTrack.GetFeatures(_chromaValues, start: audioTime - 1, end: audioTime + .1f);

            var data = _chromaValues.Where(p => p.timestamp <= audioTime).LastOrDefault();

            if (data == null)
            {
                UnityEngine.Debug.Log("Chroma not found");
                // With no feature in the window the rule yields int.MinValue, which fails any
                // range whose minimum is above it.
                return int.MinValue;
            }

            UnityEngine.Debug.Log($"{data.note}");
            // The chroma's note is compared as its integer enum value, so the range bounds are
            // note indices.
            return (int)data.note;
        }
    }

    [Serializable]
    class CompareAudioOnsetStrengthModifierEventRule : CompareValueBetweenSceneModifierEventRule
    {
        List<Onset> _onsetValues = new List<Onset>();

        protected override float GetComparisonValue()
        {
            Track<RhythmTool.Onset> onsetTrack = SceneModifierManager.Instance.GetRhythmData().GetTrack<RhythmTool.Onset>();

            if (_onsetValues == null) _onsetValues = new List<Onset>();

            _onsetValues.Clear();

            var audioTime = GetAudioSourceTime();

            onsetTrack.GetFeatures(_onsetValues, start: audioTime - 1, end: audioTime + .1f);

            var data = _onsetValues.Where(p => p.timestamp <= audioTime).LastOrDefault();

            if (data == null)
            {
                UnityEngine.Debug.Log("Chroma not found");
                return int.MinValue;
            }

            UnityEngine.Debug.Log($"onset strenght: {data.strength}");
            return data.strength;
        }
    }


    class CompareAudioVolumeModifierEventRule : CompareValueBetweenSceneModifierEventRule
    {
        List<Value> _volumeValues = new List<Value>();

        protected override float GetComparisonValue()
        {
            Track<Value> volume = SceneModifierManager.Instance.GetRhythmData().GetTrack<Value>(feature: "Volume");

            if (_volumeValues == null) _volumeValues = new List<Value>();

            _volumeValues.Clear();

            var audioTime = GetAudioSourceTime();

            volume.GetFeatures(_volumeValues, start: audioTime - 1, end: audioTime + .1f);

            // Unlike the other audio rules this takes the last feature in the window without a
            // timestamp filter, so it may use a sample up to 0.1 seconds after the lookup time.
            var data = _volumeValues.LastOrDefault();

            if (data == null)
            {
                UnityEngine.Debug.Log("Volume not found");
                // A missing volume sample counts as 0, which passes any range that includes 0.
                return 0f;
            }

            UnityEngine.Debug.Log($"volume: {data.value}");

            return data.value;
        }
    }
}
