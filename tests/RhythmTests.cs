/*
 * Runs the rhythm-driven scripts on synthetic audio: a line's timestamp and faded colour, the song
 * selector's turn-taking, and the chain from beat and onset events to the post-processing volume.
 * That chain goes through a SceneModifierEventSet and its events to the volume that
 * SceneModifierManager drives. Song builds a clip in memory and RhythmAnalyzer analyses it.
 * Effects sets up a profile whose components all start inactive, plus the manager, and Event makes
 * events sharing one 0-to-10 curve over 0.2 s. The tests fire events directly or through the
 * provider, advance frames and check which components are active and their values.
 */
using System;
using System.Collections.Generic;
using Assets.Code.EffectSynch;
using RhythmTool;
using RhythmTool.Examples;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using Xunit;

namespace Tests
{
    public class RhythmTests : SceneTest
    {
        /// <summary>
        /// A held tone with a burst of noise every half second until clicksUntil, at 8 kHz.
        /// </summary>
        private static AudioClip Song(string name, float seconds, float tone, float clicksUntil)
        {
            const int rate = 8000;
            // A fixed seed makes the noise, and so the analysis the tests rely on, the same on
            // every run.
            var random = new System.Random(1);
            var samples = new float[(int)(seconds * rate)];
            for (int i = 0; i < samples.Length; i++)
            {
                float time = (float)i / rate;
                samples[i] = 0.3f * MathF.Sin(2 * MathF.PI * tone * time);
                // A burst fills the first 20 ms of each half second, 160 samples at 8 kHz, at 0,
                // 0.5, 1 s and so on while time is below clicksUntil.
                if (time < clicksUntil && time % 0.5f < 0.02f)
                {
                    // The noise spans -0.8 to 0.8, on top of the tone's 0.3 amplitude.
                    samples[i] += (float)random.NextDouble() * 1.6f - 0.8f;
                }
            }
            // The clip is mono and not streamed, with the sample count and rate used above.
            var clip = AudioClip.Create(name, samples.Length, 1, rate, false);
            clip.SetData(samples, 0);
            return clip;
        }

        /// <summary>
        /// The post effects' volume and its manager, reading the given audio source and rhythm data.
        /// </summary>
        private static VolumeProfile Effects(AudioSource source, RhythmData data, bool exposure = true)
        {
            var profile = ScriptableObject.CreateInstance<VolumeProfile>();
            if (exposure)
            {
                // Exposure is optional so that one test can show a profile without it still drives
                // the other effects.
                profile.Add<Exposure>().active = false;
            }
            profile.Add<ChromaticAberration>().active = false;
            profile.Add<Bloom>().active = false;
            profile.Add<DirectionalGlitch>().active = false;
            var effects = Inactive("effects");
            var volume = effects.AddComponent<Volume>();
            volume.sharedProfile = profile;
            StandInEngine.AddComponent<SceneModifierManager>(effects, ("_volume", volume), ("_rhytmData", data), ("_audioSource", source));
            effects.SetActive(true);
            return profile;
        }

        /// <summary>
        /// An event whose curve runs its parameter from 0 to 10 over 0.2 s.
        /// </summary>
        private static T Event<T>(SceneModifierEventTrigger trigger, params SceneModifierEventRule[] rules) where T : SceneModifierEvent, new()
        {
            var modifierEvent = new T { TriggerEvent = trigger };
            modifierEvent.ModifierEventRules.AddRange(rules);
            // The cast means T must be an event whose data is a float adjustment. With max 10,
            // duration 0.2 and a straight curve, 0.1 s into a run the value is 5.
            var data = (FloatAdjustmentSceneModifierEventData)modifierEvent.EventData;
            (data.MaxValue, data.Duration, data.Curve) = (10, 0.2f, AnimationCurve.Linear(0, 0, 1, 1));
            return modifierEvent;
        }

        private static T Get<T>(VolumeProfile profile) where T : VolumeComponent
        {
            // Gives null when the profile has no such component.
            profile.TryGet(out T component);
            return component;
        }

        [Fact]
        public void LineTakesItsTimestampAndTheFadedColour()
        {
            var line = new GameObject("line");
            var meshRenderer = line.AddComponent<MeshRenderer>();

            line.AddComponent<Line>().Init(new Color(1, 0.5f, 0, 1), 0.5f, 2.5f);

            Assert.Equal(2.5f, line.GetComponent<Line>().timestamp);
            // Every channel, alpha included, is scaled by the 0.5: (1, 0.5, 0, 1) becomes (0.5,
            // 0.25, 0, 0.5).
            Assert.Equal(new Color(0.5f, 0.25f, 0, 0.5f), meshRenderer.material.GetColor("_Color"));
        }

        [Fact]
        public void SelectorPlaysEachSongInTurnAndWraps()
        {
            var songs = new List<AudioClip> { Song("first", 1, 440, 1), Song("second", 1, 330, 1) };
            var selection = Inactive("songs");
            var source = selection.AddComponent<AudioSource>();
            var player = selection.AddComponent<RhythmPlayer>();
            var analyzer = selection.AddComponent<RhythmAnalyzer>();
            var selector = StandInEngine.AddComponent<AudioClipSelector>(selection, ("songs", songs), ("analyzer", analyzer), ("player", player));
            selection.SetActive(true);

            // After one frame the first song has been analysed into the player's data and set
            // playing on the source.
            Run(0.25f);
            var first = player.rhythmData;
            Assert.Equal((songs[0], songs[0], true), (first.audioClip, source.clip, source.isPlaying));

            selector.NextSong();
            // This uses == rather than Assert.Null, so that an engine object's overloaded equality
            // can count it as null once it is destroyed.
            Assert.True(first == null);
            Assert.Equal((songs[1], songs[1]), (player.rhythmData.audioClip, source.clip));

            selector.NextSong();
            Assert.Equal(songs[0], source.clip);
        }

        [Fact]
        public void BeatsAndOnsetsRunTheirEventsCurvesOnThePostEffects()
        {
            var playing = Inactive("player");
            var source = playing.AddComponent<AudioSource>();
            var player = playing.AddComponent<RhythmPlayer>();
            var provider = playing.AddComponent<RhythmEventProvider>();
            playing.SetActive(true);
            player.rhythmData = playing.AddComponent<RhythmAnalyzer>().Analyze(Song("song", 4, 440, 2), 6);
            var profile = Effects(source, player.rhythmData);
            var set = Inactive("events");
            StandInEngine.AddComponent<SceneModifierEventSet>(set, ("RhythmEventProvider", provider), ("SceneModifierEvents", new SceneModifierEvent[]
            {
                Event<ExposureModifierEvent>(SceneModifierEventTrigger.OnAudioBeat),
                Event<BloomIntensityModifierEvent>(SceneModifierEventTrigger.OnAudioBeat),
                Event<BloomScatterModifierEvent>(SceneModifierEventTrigger.OnAudioBeat),
                Event<DirectionGlitchIntensityModifierEvent>(SceneModifierEventTrigger.OnAudioBeat),
                Event<ChromaticAberrationModifierEvent>(SceneModifierEventTrigger.OnAudioOnset),
            }));
            // Aberration alone listens for onsets, so once the bursts stop at 2 s it is the effect
            // that stays off.
            set.SetActive(true);
            var exposure = Get<Exposure>(profile);
            var aberration = Get<ChromaticAberration>(profile);
            var bloom = Get<Bloom>(profile);
            var glitch = Get<DirectionalGlitch>(profile);

            // The beat and the onset at 0 s are passed in the first frame and their curves run from it.
            Run(0.15f, 0.05f);
            Assert.True(exposure.active && aberration.active && bloom.active && glitch.active);
            foreach (var parameter in new[] { exposure.fixedExposure, aberration.intensity, bloom.intensity, bloom.scatter, glitch.intensity })
            {
                // Three 0.05 s frames put each curve 0.1 s into its 0.2 s, half of 10.
                Assert.Equal(5, parameter.value, 2);
            }
            // At 0.4 s every curve has ended, before the next half-second burst, so all four
            // components are off again.
            Run(0.25f, 0.05f);
            Assert.False(exposure.active || aberration.active || bloom.active || glitch.active);

            // From 2 s the beat goes on without onsets.
            Run(2.2f, 0.05f);
            Assert.True(exposure.active);
            Assert.False(aberration.active);
        }

        [Fact]
        public void BloomStaysOnWhileEitherOfItsEventsRunsAndAMissingExposureStopsNoOtherEffect()
        {
            var bloom = Get<Bloom>(Effects(new GameObject("audio").AddComponent<AudioSource>(), null, exposure: false));
            // Firing an exposure event with no Exposure in the profile must leave the bloom events
            // below working.
            Event<ExposureModifierEvent>(SceneModifierEventTrigger.OnAudioBeat).OnEventTriggered(SceneModifierEventTrigger.OnAudioBeat);
            Event<BloomIntensityModifierEvent>(SceneModifierEventTrigger.OnAudioBeat).OnEventTriggered(SceneModifierEventTrigger.OnAudioBeat);
            // Two frames, so scatter starts 0.1 s after intensity.
            Run(0.1f, 0.05f);
            Event<BloomScatterModifierEvent>(SceneModifierEventTrigger.OnAudioBeat).OnEventTriggered(SceneModifierEventTrigger.OnAudioBeat);

            // The intensity curve has ended, the scatter curve runs until 0.3 s.
            Run(0.15f, 0.05f);
            Assert.True(bloom.active);
            // The scatter curve is 0.15 s into its 0.2 s: 10 × 0.75 = 7.5.
            Assert.Equal(7.5f, bloom.scatter.value, 2);
            Run(0.1f, 0.05f);
            Assert.False(bloom.active);
        }

        [Fact]
        public void EventSetWithoutAProviderLogsAnErrorAndRegistersNothing()
        {
            var set = Inactive("events");
            StandInEngine.AddComponent<SceneModifierEventSet>(set, ("SceneModifierEvents", new SceneModifierEvent[0]));

            // Both the enable and the disable run with no provider; only the logged error is
            // checked.
            set.SetActive(true);
            set.SetActive(false);

            Assert.Contains("Error: RhythmEventProvider is not set", Log.ToString());
        }

        /// <summary>
        /// Triggers an exposure event with the rules at the audio source's time and tells whether it fired.
        /// </summary>
        private static bool Fires(Exposure exposure, params SceneModifierEventRule[] rules)
        {
            Event<ExposureModifierEvent>(SceneModifierEventTrigger.OnAudioBeat, rules).OnEventTriggered(SceneModifierEventTrigger.OnAudioBeat);
            // One 0.05 s frame lets the manager apply a fired event and switch the exposure on.
            Run(0.05f, 0.05f);
            bool fired = exposure.active;
            // The curve ends and switches the exposure off again.
            Run(0.5f);
            return fired;
        }

        [Fact]
        public void RulesPassInsideTheirRangeAndAnEventNeedsAllOfThem()
        {
            var source = new GameObject("audio").AddComponent<AudioSource>();
            var exposure = Get<Exposure>(Effects(source, new GameObject("analyzer").AddComponent<RhythmAnalyzer>().Analyze(Song("song", 2, 440, 2), 6)));
            // A burst over the tone A starts at 1 s; the volume reads the tone alone 0.1 s later.
            source.time = 1;

            // Min and max both equal to A still pass, so a range includes its ends.
            Assert.True(Fires(exposure, new CompareAudioChromaModifierEventRule { MinValue = (int)Note.A, MaxValue = (int)Note.A }));
            Assert.False(Fires(exposure, new CompareAudioChromaModifierEventRule { MinValue = (int)Note.C, MaxValue = (int)Note.GSharp }));
            // Together, the onset and volume pairs place the onset strength at 1 s from 0.1 to
            // below 0.5, and the volume from 0.1 to below 0.3.
            Assert.True(Fires(exposure, new CompareAudioOnsetStrengthModifierEventRule { MinValue = 0.1f, MaxValue = 1 }));
            Assert.False(Fires(exposure, new CompareAudioOnsetStrengthModifierEventRule { MinValue = 0.5f, MaxValue = 1 }));
            Assert.True(Fires(exposure, new CompareAudioVolumeModifierEventRule { MinValue = 0.1f, MaxValue = 0.3f }));
            Assert.False(Fires(exposure, new CompareAudioVolumeModifierEventRule { MinValue = 0.3f, MaxValue = 1 }));
            // The chroma rule passes and the onset rule fails, so an event needs every rule.
            Assert.False(Fires(exposure,
                new CompareAudioChromaModifierEventRule { MinValue = (int)Note.A, MaxValue = (int)Note.A },
                new CompareAudioOnsetStrengthModifierEventRule { MinValue = 0.5f, MaxValue = 1 }));
        }

        [Fact]
        public void RulesReadTheirDefaultsWhereNoFeatureIsNearAndOtherTriggersAreIgnored()
        {
            var source = new GameObject("audio").AddComponent<AudioSource>();
            var exposure = Get<Exposure>(Effects(source, new GameObject("analyzer").AddComponent<RhythmAnalyzer>().Analyze(Song("song", 2, 440, 2), 6)));
            source.time = 10;

            // At 10 s, past the 2 s song, chroma and onset strength read int.MinValue and volume
            // reads 0, the only values these ranges admit.
            Assert.True(Fires(exposure, new CompareAudioChromaModifierEventRule { MinValue = int.MinValue, MaxValue = int.MinValue }));
            Assert.True(Fires(exposure, new CompareAudioOnsetStrengthModifierEventRule { MinValue = int.MinValue, MaxValue = int.MinValue }));
            Assert.True(Fires(exposure, new CompareAudioVolumeModifierEventRule { MinValue = 0, MaxValue = 0 }));

            // An onset-triggered event told of a beat does not fire, so the exposure stays off.
            Event<ExposureModifierEvent>(SceneModifierEventTrigger.OnAudioOnset).OnEventTriggered(SceneModifierEventTrigger.OnAudioBeat);
            Run(0.05f, 0.05f);
            Assert.False(exposure.active);
        }
    }
}
