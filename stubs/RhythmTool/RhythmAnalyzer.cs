// Stand-in for the rhythm-analysis asset's analyzer (RhythmTool), written from this project's calls
// alone: plain signal code over the clip's samples, in frames of 1/20 s.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RhythmTool
{
    public class RhythmAnalyzer : MonoBehaviour
    {
        private const int FramesPerSecond = 20;
        private const float SilenceLevel = 0.01f;
        private const float OnsetLevel = 0.05f;

        /// <summary>
        /// Finds the song's loudness ("Volume"), its onsets, its beats and the strongest pitch class of
        /// each sounding frame. An onset is a frame whose loudness rises above the mean of the
        /// onsetWindow frames before it by more than any frame beside it.
        /// </summary>
        public RhythmData Analyze(AudioClip clip, int onsetWindow)
        {
            var samples = new float[clip.samples * clip.channels];
            clip.GetData(samples, 0);
            int frameLength = clip.frequency / FramesPerSecond;
            int frameCount = clip.samples / frameLength;

            var loudness = new float[frameCount];
            var volume = new List<Value>();
            var chroma = new List<Chroma>();
            for (int frame = 0; frame < frameCount; frame++)
            {
                var mono = new float[frameLength];
                for (int i = 0; i < frameLength * clip.channels; i++)
                {
                    mono[i / clip.channels] += samples[frame * frameLength * clip.channels + i] / clip.channels;
                }
                float time = (float)frame / FramesPerSecond;
                loudness[frame] = MathF.Sqrt(mono.Average(s => s * s));
                volume.Add(new Value { timestamp = time, value = loudness[frame] });
                if (loudness[frame] > SilenceLevel)
                {
                    chroma.Add(new Chroma { timestamp = time, note = StrongestNote(mono, clip.frequency) });
                }
            }

            var rise = new float[frameCount];
            for (int frame = 0; frame < frameCount; frame++)
            {
                int first = Math.Max(0, frame - onsetWindow);
                rise[frame] = loudness[frame] - (frame > first ? loudness[first..frame].Average() : 0);
            }
            var onsets = new List<Onset>();
            for (int frame = 0; frame < frameCount; frame++)
            {
                if (rise[frame] > OnsetLevel && (frame == 0 || rise[frame] > rise[frame - 1]) && (frame == frameCount - 1 || rise[frame] >= rise[frame + 1]))
                {
                    onsets.Add(new Onset { timestamp = (float)frame / FramesPerSecond, strength = rise[frame] });
                }
            }

            var data = ScriptableObject.CreateInstance<RhythmData>();
            data.audioClip = clip;
            data._tracks.Add(new Track<Value>("Volume", volume));
            data._tracks.Add(new Track<Onset>("Onset", onsets));
            data._tracks.Add(new Track<Beat>("Beat", Beats(onsets, clip.length)));
            data._tracks.Add(new Track<Chroma>("Chroma", chroma));
            return data;
        }

        /// <summary>
        /// The beat period is the median gap between onsets; the beats run from the first onset.
        /// </summary>
        private static List<Beat> Beats(List<Onset> onsets, float length)
        {
            var beats = new List<Beat>();
            if (onsets.Count < 2)
            {
                return beats;
            }
            var gaps = onsets.Skip(1).Select((onset, i) => onset.timestamp - onsets[i].timestamp).OrderBy(gap => gap).ToList();
            float period = gaps[gaps.Count / 2];
            for (int i = 0; onsets[0].timestamp + i * period < length; i++)
            {
                beats.Add(new Beat { timestamp = onsets[0].timestamp + i * period });
            }
            return beats;
        }

        /// <summary>
        /// Sums the power of each pitch class over the notes from C3 to B6, by the Goertzel algorithm.
        /// </summary>
        private static Note StrongestNote(float[] frame, int sampleRate)
        {
            var power = new float[12];
            for (int midi = 48; midi < 96; midi++)
            {
                float frequency = 440 * MathF.Pow(2, (midi - 69) / 12f);
                if (frequency >= sampleRate / 2)
                {
                    break;
                }
                float coefficient = 2 * MathF.Cos(2 * MathF.PI * frequency / sampleRate);
                float previous = 0, beforePrevious = 0;
                foreach (var sample in frame)
                {
                    float current = sample + coefficient * previous - beforePrevious;
                    beforePrevious = previous;
                    previous = current;
                }
                power[midi % 12] += previous * previous + beforePrevious * beforePrevious - coefficient * previous * beforePrevious;
            }
            return (Note)Array.IndexOf(power, power.Max());
        }
    }
}
