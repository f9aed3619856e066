using Assets.Code.Demo;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;
using UnityEngine.VFX;
using Xunit;

namespace Tests
{
    public class DemoTests : SceneTest
    {
        /// <summary>
        /// Each part is a child of the statue with a MeshRenderer, placed at its rest position; the
        /// tests read these transforms back after the statue's script has moved and turned them.
        /// </summary>
        private static Transform Part(GameObject statue, Vector3 restPosition)
        {
            var part = new GameObject("part");
            part.AddComponent<MeshRenderer>();
            part.transform.parent = statue.transform;
            part.transform.localPosition = restPosition;
            return part.transform;
        }

        [Fact]
        public void StatuePartsSpreadFromTheCentreAndFaceOutward()
        {
            var statue = Inactive("statue");
            var side = Part(statue, new Vector3(3, 1, 0));
            var back = Part(statue, new Vector3(1, 1, -4));
            StandInEngine.AddComponent<BearStatue>(statue, ("_distance", 3f), ("_centerOffset", new Vector3(1, 1, 0)));
            statue.SetActive(true);

            Run(0.5f);

            // Each part moves the distance further along its direction from the centre offset. The
            // side part's (3,1,0) minus (1,1,0) is (2,0,0), so it goes 3 along +x to (6,1,0). The
            // back part's offset (0,0,-4) sends it 3 along -z to (1,1,-7).
            AssertNear(new Vector3(6, 1, 0), side.localPosition);
            AssertNear(new Vector3(1, 1, -7), back.localPosition);
            // Rotating local +z shows where each part faces: straight away from the centre, +x for
            // the side part and -z for the back.
            AssertNear(new Vector3(1, 0, 0), side.localRotation * new Vector3(0, 0, 1));
            AssertNear(new Vector3(0, 0, -1), back.localRotation * new Vector3(0, 0, 1));
        }

        [Theory]
        [InlineData(6, 6)]
        [InlineData(30, 0)]
        public void CameraDistanceSetsTheSpreadAndTheLight(float cameraDistance, float spread)
        {
            new GameObject("camera").AddComponent<Camera>().transform.position = new Vector3(0, 5, cameraDistance);
            var light = new GameObject("light").AddComponent<Light>();
            var statue = Inactive("statue");
            var side = Part(statue, new Vector3(3, 1, 0));
            StandInEngine.AddComponent<BearStatue>(statue, ("_light", light), ("_automaticDistance", true), ("_centerOffset", new Vector3(1, 1, 0)));
            statue.SetActive(true);

            Run(0.25f);

            // With automatic distance the spread follows the camera: at z 6 the side part moves a
            // further 6 along +x, and at z 30 it stays at rest. The light's intensity is expected
            // at 50,000,000 per unit of spread.
            AssertNear(new Vector3(3 + spread, 1, 0), side.localPosition);
            Assert.Equal(spread * 50000000, light.intensity, 1);
        }

        [Fact]
        public void EndSequenceFadesInTheUiThenThePanel()
        {
            var end = Inactive("end");
            var canvasGroup = end.AddComponent<CanvasGroup>();
            var panel = end.AddComponent<Image>();
            // The panel starts opaque, so the clear colour read right after activation shows that
            // the script set it.
            panel.color = new Color(0, 0, 0, 1);
            var animator = end.AddComponent<Animator>();
            StandInEngine.AddComponent<DemoEndSequence>(end, ("_canvasGroup", canvasGroup), ("_fadeoutPanel", panel), ("_characterAnimator", animator));
            end.SetActive(true);

            Assert.Equal(0, canvasGroup.alpha);
            Assert.Equal(Color.clear, panel.color);
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("GetUp"));

            // The checkpoints pin the timing of the two fades. UI alpha is still 0 at 1.75 s and
            // 0.5 at 3 s, with the panel still clear, and the panel's alpha is 0.5 at 18.5 s.
            Run(1.75f);
            Assert.Equal(0, canvasGroup.alpha);
            Run(1.25f);
            Assert.Equal(0.5f, canvasGroup.alpha, 3);
            Assert.Equal(Color.clear, panel.color);
            Run(15.5f);
            Assert.Equal(0.5f, panel.color.a, 3);
        }

        [Fact]
        public void DistortionFadesWhileEnabledAndResetsOnDisable()
        {
            var profile = ScriptableObject.CreateInstance<VolumeProfile>();
            var distort = profile.Add<DomainWarpDistort>();
            distort.active = false;
            var fade = Inactive("fade");
            var volume = fade.AddComponent<Volume>();
            volume.sharedProfile = profile;
            StandInEngine.AddComponent<FadeInOutDistort>(fade, ("_volume", volume), ("_fadeTime", 2f), ("_distortMaxWeight", 0.6f),
                ("_fadeCurve", AnimationCurve.Linear(0, 0, 1, 1)), ("_distortIntensity", 0.8f));
            fade.SetActive(true);

            Assert.True(distort.active);
            Assert.Equal(0.8f, distort.intensity.value);
            Assert.Equal(1, distort.blendFactor.value);

            Run(1);
            // The expected values match 1 minus 0.6 times the curve at elapsed over fadeTime. At 1
            // s that gives 1 − 0.6 × 0.5 = 0.7, and at 3 s the curve holds at 1, giving 0.4.
            Assert.Equal(0.7f, distort.blendFactor.value, 3);
            Run(2);
            Assert.Equal(0.4f, distort.blendFactor.value, 3);

            fade.SetActive(false);
            Assert.False(distort.active);
            Assert.Equal(1, distort.blendFactor.value);
        }

        [Fact]
        public void HeartTurbulenceRisesAfterItsStartTime()
        {
            var heart = Inactive("heart");
            var vfx = heart.AddComponent<VisualEffect>();
            // Starting the value at 1 shows that the script overwrites it: it reads 0 before the 3
            // s start time and 0.5 on the frame that reaches it.
            vfx.SetFloat("TurbulenceIntensity", 1);
            StandInEngine.AddComponent<Heart1Sequence>(heart, ("_vfx", vfx), ("_turbulenceStartTime", 3f));
            heart.SetActive(true);

            Run(2.75f);
            Assert.Equal(0, vfx.GetFloat("TurbulenceIntensity"));
            Run(0.25f);
            Assert.Equal(0.5f, vfx.GetFloat("TurbulenceIntensity"));
        }

        [Fact]
        public void FinalPhaseBrightensTheLightAndDarkensTheExposure()
        {
            var profile = ScriptableObject.CreateInstance<VolumeProfile>();
            var exposure = profile.Add<Exposure>();
            var finalLight = new GameObject("final light");
            var light = finalLight.AddComponent<Light>();
            var sequence = Inactive("lalaland");
            var volume = sequence.AddComponent<Volume>();
            volume.sharedProfile = profile;
            StandInEngine.AddComponent<LaLaLandSequence>(sequence, ("_finalLightGO", finalLight), ("_volume", volume));
            sequence.SetActive(true);

            Assert.Equal(3.5f, exposure.fixedExposure.value);
            Run(34.75f);
            Assert.Equal(3.5f, exposure.fixedExposure.value);
            Assert.Equal(0, light.intensity);
            // Through 34.75 s nothing has changed; 1.75 s later the light is at 35,000 and the
            // exposure has fallen from 3.5 to -0.75.
            Run(1.75f);
            Assert.Equal(35000, light.intensity, 1);
            Assert.Equal(-0.75f, exposure.fixedExposure.value, 3);

            sequence.SetActive(false);
            Assert.Equal(3.5f, exposure.fixedExposure.value);
        }
    }
}
