// Stand-in for the rhythm-analysis asset's player and event provider (RhythmTool), written from this
// project's calls alone.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RhythmTool
{
    /// <summary>
    /// Plays songs on the AudioSource of its own GameObject.
    /// </summary>
    public class RhythmPlayer : MonoBehaviour
    {
        private RhythmData _rhythmData;

        /// <summary>
        /// Setting the data plays its song from the start.
        /// </summary>
        public RhythmData rhythmData
        {
            get => _rhythmData;
            set
            {
                _rhythmData = value;
                var source = GetComponent<AudioSource>();
                source.clip = value.audioClip;
                source.time = 0;
                source.Play();
            }
        }

        public void Stop() => GetComponent<AudioSource>().Stop();
    }

    /// <summary>
    /// Follows the RhythmPlayer of its own GameObject and, each frame, calls the handlers of every
    /// feature type for the features that the playback has passed since the frame before.
    /// </summary>
    public class RhythmEventProvider : MonoBehaviour
    {
        private readonly List<(Delegate handler, Action<RhythmData, float, float> fire)> _handlers = new List<(Delegate, Action<RhythmData, float, float>)>();
        private RhythmData _rhythmData;
        private float _lastTime;

        public void Register<T>(Action<T> handler) where T : Feature
        {
            _handlers.Add((handler, (data, start, end) =>
            {
                var features = new List<T>();
                data.GetTrack<T>()?.GetFeatures(features, start, end);
                features.ForEach(handler);
            }));
        }

        public void Unregister<T>(Action<T> handler) where T : Feature
        {
            _handlers.RemoveAll(h => h.handler.Equals(handler));
        }

        private void Update()
        {
            var player = GetComponent<RhythmPlayer>();
            var source = GetComponent<AudioSource>();
            if (player.rhythmData != _rhythmData || source.time < _lastTime)
            {
                _rhythmData = player.rhythmData;
                _lastTime = 0;
            }
            if (_rhythmData == null || !source.isPlaying)
            {
                return;
            }
            foreach (var (_, fire) in _handlers.ToArray())
            {
                fire(_rhythmData, _lastTime, source.time);
            }
            _lastTime = source.time;
        }
    }
}
