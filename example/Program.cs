// The engine's part for every script of the demo: one scene, each GameObject set up inactive with its
// serialized fields set as the scene loader would, then activated, and 40 s of frames at 20 frames a
// second. Two songs are synthesized for the song selector; NextSong is called once, at 20 s.
using System;
using System.Collections.Generic;
using Assets.Code.Demo;
using Assets.Code.EffectSynch;
using Assets.Code.General;
using Code;
using RhythmTool;
using RhythmTool.Examples;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;
using UnityEngine.VFX;

// Each GameObject made by Inactive is kept here so that all of them can be switched on together,
// in this order, after their fields are set.
var scene = new List<GameObject>();
// Starts the object inactive, so scripts added to it get no Awake or OnEnable until the SetActive
// loop below, and their serialized fields can be set first, as a scene load would.
GameObject Inactive(string name)
{
    var gameObject = new GameObject(name);
    gameObject.SetActive(false);
    scene.Add(gameObject);
    return gameObject;
}

// A held tone with a click on each beat for the first 4 s, at 16 kHz.
AudioClip Song(string name, float beatPeriod, float tone)
{
    // 320000 samples at 16 kHz make a 20 s mono clip, as long as the time before NextSong is
    // called.
    var samples = new float[16000 * 20];
    var random = new System.Random(7);
    for (int i = 0; i < samples.Length; i++)
    {
        float time = i / 16000f;
        // A click fills the first 0.02 s of each beat period before 4 s; a 0.5 s period gives
        // clicks at 0, 0.5, ... 3.5 s, eight in all.
        bool click = time < 4 && time % beatPeriod < 0.02f;
        samples[i] = 0.3f * MathF.Sin(2 * MathF.PI * tone * time) + (click ? (float)random.NextDouble() - 0.5f : 0);
    }
    var clip = AudioClip.Create(name, samples.Length, 1, 16000, false);
    clip.SetData(samples, 0);
    return clip;
}

var camera = Inactive("camera");
camera.AddComponent<Camera>();
camera.transform.position = new Vector3(0, 2, 6);
StandInEngine.AddComponent<MoveToPosition>(camera, ("_target", new Vector3(0, 2, 16)), ("_speed", 0.1f), ("_smoothTime", 8f));
var statueLight = Inactive("statue light").AddComponent<Light>();
var statue = Inactive("statue");
// Not made by Inactive, so it is switched on along with its parent, to which it belongs from the
// next line on; its local position is measured from the statue.
var statuePart = new GameObject("statue part");
statuePart.AddComponent<MeshRenderer>();
statuePart.transform.parent = statue.transform;
statuePart.transform.localPosition = new Vector3(0, 1, 1);
StandInEngine.AddComponent<BearStatue>(statue, ("_light", statueLight), ("_automaticDistance", true));

var end = Inactive("end sequence");
var canvasGroup = end.AddComponent<CanvasGroup>();
var panel = end.AddComponent<Image>();
StandInEngine.AddComponent<DemoEndSequence>(end, ("_canvasGroup", canvasGroup), ("_fadeoutPanel", panel), ("_characterAnimator", end.AddComponent<Animator>()));

var distortProfile = ScriptableObject.CreateInstance<VolumeProfile>();
var distort = distortProfile.Add<DomainWarpDistort>();
var fade = Inactive("distortion");
fade.AddComponent<Volume>().sharedProfile = distortProfile;
StandInEngine.AddComponent<FadeInOutDistort>(fade, ("_volume", fade.GetComponent<Volume>()), ("_fadeTime", 5f), ("_distortMaxWeight", 0.6f),
    ("_fadeCurve", AnimationCurve.Linear(0, 0, 1, 1)), ("_distortIntensity", 0.8f));

var heart = Inactive("heart");
var heartVfx = heart.AddComponent<VisualEffect>();
StandInEngine.AddComponent<Heart1Sequence>(heart, ("_vfx", heartVfx));
StandInEngine.AddComponent<MoveTowardsLocalDirectionWithCurve>(heart, ("_speed", 0.5f));

var finalProfile = ScriptableObject.CreateInstance<VolumeProfile>();
var finalExposure = finalProfile.Add<Exposure>();
var finalLight = Inactive("final light");
var finalLightIntensity = finalLight.AddComponent<Light>();
var lalaland = Inactive("final phase");
lalaland.AddComponent<Volume>().sharedProfile = finalProfile;
StandInEngine.AddComponent<LaLaLandSequence>(lalaland, ("_finalLightGO", finalLight), ("_volume", lalaland.GetComponent<Volume>()));

// Stays "none" until the compute shader is dispatched; its kernel records the thread-group counts.
var dispatched = "none";
var bufferVfx = Inactive("buffer").AddComponent<VisualEffect>();
StandInEngine.AddComponent<SimpleBufferRenderer>(bufferVfx.gameObject, ("m_targetVfx", bufferVfx),
    ("m_computeShader", new ComputeShader((x, y, z) => dispatched = $"{x} x {y} x {z} groups")));

// The player and the event provider look up the AudioSource and the player on their own
// GameObject, so all the music components sit on this one.
var music = Inactive("music");
var source = music.AddComponent<AudioSource>();
var player = music.AddComponent<RhythmPlayer>();
var provider = music.AddComponent<RhythmEventProvider>();
var selector = StandInEngine.AddComponent<AudioClipSelector>(music, ("songs", new List<AudioClip> { Song("120 bpm on A", 0.5f, 440), Song("80 bpm on C", 0.75f, 261.63f) }),
    ("analyzer", music.AddComponent<RhythmAnalyzer>()), ("player", player));

// The line stands for the rhythm asset's beat visualizer, which draws one line a beat.
var line = Inactive("line");
line.AddComponent<MeshRenderer>();
line.AddComponent<Line>();
// Runs once for each Beat the playback passes between frames.
provider.Register<Beat>(beat => line.GetComponent<Line>().Init(new Color(1, 0.8f, 0.2f, 1), 0.5f, beat.timestamp));

var effectsProfile = ScriptableObject.CreateInstance<VolumeProfile>();
var bloom = effectsProfile.Add<Bloom>();
var aberration = effectsProfile.Add<ChromaticAberration>();
// The manager switches each effect on while its curve runs.
bloom.active = aberration.active = false;
var effects = Inactive("post effects");
effects.AddComponent<Volume>().sharedProfile = effectsProfile;
var manager = StandInEngine.AddComponent<SceneModifierManager>(effects, ("_volume", effects.GetComponent<Volume>()), ("_audioSource", source));
// Every event gets the same data, rising to 5 over 0.4 s along a straight 0-to-1 curve; the given
// rules are appended.
T Event<T>(SceneModifierEventTrigger trigger, params SceneModifierEventRule[] rules) where T : SceneModifierEvent, new()
{
    var modifierEvent = new T { TriggerEvent = trigger, EventData = new FloatAdjustmentSceneModifierEventData { MaxValue = 5, Duration = 0.4f, Curve = AnimationCurve.Linear(0, 0, 1, 1) } };
    modifierEvent.ModifierEventRules.AddRange(rules);
    return modifierEvent;
}
StandInEngine.AddComponent<SceneModifierEventSet>(Inactive("post effect events"), ("RhythmEventProvider", provider), ("SceneModifierEvents", new SceneModifierEvent[]
{
    Event<BloomIntensityModifierEvent>(SceneModifierEventTrigger.OnAudioBeat),
    Event<ChromaticAberrationModifierEvent>(SceneModifierEventTrigger.OnAudioOnset, new CompareAudioChromaModifierEventRule { MinValue = (int)Note.A, MaxValue = (int)Note.A }),
}));

// In list order, each script's Awake and then OnEnable runs; Start waits for the first frame.
scene.ForEach(gameObject => gameObject.SetActive(true));

string Effect(VolumeComponent component, FloatParameter parameter) => $"{parameter.value:0.00} ({(component.active ? "on" : "off")})";
// 800 frames of 0.05 s make 40 s of game time.
for (int frame = 1; frame <= 800; frame++)
{
    StandInEngine.Frame(0.05f);
    if (frame == 400)
    {
        selector.NextSong();
    }
    if (frame == 1 || frame == 400)
    {
        // The song's rhythm data is a saved asset in the engine; here it is handed to the manager.
        StandInEngine.SetFields(manager, ("_rhytmData", player.rhythmData));
    }
    // That is at 0.2, 3.2, 10.2, 19.0, 20.2, 36.7 and 39.7 s of game time.
    if (Array.IndexOf(new[] { 4, 64, 204, 380, 404, 734, 794 }, frame) >= 0)
    {
        Console.WriteLine($"--- {Time.time:0.00} s: song \"{source.clip.name}\" at {source.time:0.00} s");
        Console.WriteLine($"statue: camera at {camera.transform.position.z:0.00}, part at {statuePart.transform.localPosition}, light {statueLight.intensity:0}");
        Console.WriteLine($"end: UI alpha {canvasGroup.alpha:0.00}, panel alpha {panel.color.a:0.00}; distortion blend {distort.blendFactor.value:0.00}; heart turbulence {heartVfx.GetFloat("TurbulenceIntensity")} at height {heart.transform.localPosition.y:0.00}");
        Console.WriteLine($"final phase: exposure {finalExposure.fixedExposure.value:0.00}, light {finalLightIntensity.intensity:0}; buffer dispatch {dispatched}");
        Console.WriteLine($"line: {line.GetComponent<MeshRenderer>().material.GetColor("_Color")} at beat {line.GetComponent<Line>().timestamp:0.00}");
        Console.WriteLine($"post effects: bloom {Effect(bloom, bloom.intensity)}, aberration {Effect(aberration, aberration.intensity)}");
    }
}
