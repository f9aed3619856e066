// Stand-in for the rhythm-analysis asset (RhythmTool), written from this project's calls alone: the
// analysed features of a song and the tracks that hold them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RhythmTool
{
    public abstract class Feature
    {
        /// <summary>
        /// Seconds from the start of the song.
        /// </summary>
        public float timestamp;
    }

    public class Beat : Feature
    {
    }

    public class Onset : Feature
    {
        /// <summary>
        /// How far the loudness rose above the frames before it.
        /// </summary>
        public float strength;
    }

    public enum Note
    {
        C, CSharp, D, DSharp, E, F, FSharp, G, GSharp, A, ASharp, B
    }

    public class Chroma : Feature
    {
        public Note note;
    }

    public class Value : Feature
    {
        public float value;
    }

    public class Track<T> where T : Feature
    {
        private readonly List<T> _features;

        internal Track(string name, List<T> features)
        {
            this.name = name;
            _features = features;
        }

        public string name { get; }

        /// <summary>
        /// Adds the features from start up to, not including, end, in time order.
        /// </summary>
        public void GetFeatures(List<T> features, float start, float end)
        {
            features.AddRange(_features.Where(f => start <= f.timestamp && f.timestamp < end));
        }
    }

    public class RhythmData : ScriptableObject
    {
        internal readonly List<object> _tracks = new List<object>();

        public AudioClip audioClip;

        public Track<T> GetTrack<T>() where T : Feature => _tracks.OfType<Track<T>>().FirstOrDefault();

        public Track<T> GetTrack<T>(string feature) where T : Feature => _tracks.OfType<Track<T>>().FirstOrDefault(t => t.name == feature);
    }
}
