/*
 * Relays beat and onset callbacks from a rhythm event provider to a list of scene modifier events,
 * passing each callback's trigger type only to events configured for it. Handlers are registered
 * while the component is enabled and removed when it is disabled; with no provider set, enabling
 * logs an error and nothing is registered.
 */
using RhythmTool;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Assets.Code.EffectSynch
{
    class SceneModifierEventSet : SerializedMonoBehaviour
    {
        /// <summary>
        /// Odin's serialized base class lets this array hold any concrete subclass of the abstract
        /// event type.
        /// </summary>
        public SceneModifierEvent[] SceneModifierEvents;
        public RhythmTool.RhythmEventProvider RhythmEventProvider;

        private void OnEnable()
        {
            if (RhythmEventProvider == null)
            {
                Debug.LogError("RhythmEventProvider is not set");
                return;
            }

            RhythmEventProvider.Register<Beat>(OnBeat);

            RhythmEventProvider.Register<Onset>(OnOnset);
        }

        private void OnDisable()
        {
            if (RhythmEventProvider == null) return;
            RhythmEventProvider.Unregister<Beat>(OnBeat);

            RhythmEventProvider.Unregister<Onset>(OnOnset);
        }

        private void OnBeat(Beat beat)
        {
            OnEventReceived(SceneModifierEventTrigger.OnAudioBeat);
        }

        private void OnOnset(Onset onset)
        {
            OnEventReceived(SceneModifierEventTrigger.OnAudioOnset);
        }

        private void OnEventReceived(SceneModifierEventTrigger triggerType)
        {
            foreach (var modifierEvent in SceneModifierEvents)
            {
                if (modifierEvent.TriggerEvent == triggerType)
                {
                    modifierEvent.OnEventTriggered(triggerType);
                }
            }
        }
    }
}
