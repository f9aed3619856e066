using System.Reflection;
using Assets.Code.General;
using Code;
using UnityEngine;
using UnityEngine.VFX;
using Xunit;

namespace Tests
{
    public class GeneralTests : SceneTest
    {
        [Fact]
        public void MoveToPositionEasesTowardTheTarget()
        {
            var mover = Inactive("mover");
            StandInEngine.AddComponent<MoveToPosition>(mover, ("_target", new Vector3(10, 0, 0)));
            mover.SetActive(true);

            // A quarter second's Lerp at speed 2 goes half way, to 5; the SmoothDamp from there reaches 6.32.
            Run(0.25f);
            Assert.Equal(6.32f, mover.transform.position.x, 2);
            Run(4.75f);
            Assert.Equal(10, mover.transform.position.x, 1);
        }

        [Fact]
        public void MovesAlongTheRotatedLocalDirectionAtTheCurvedSpeed()
        {
            var mover = Inactive("mover");
            mover.transform.localRotation = Quaternion.LookRotation(new Vector3(1, 0, 0));
            StandInEngine.AddComponent<MoveTowardsLocalDirectionWithCurve>(mover, ("_direction", new Vector3(0, 0, 1)));
            mover.SetActive(true);

            // Speed 2 shaped by the phases 0.75, 0.5, 0.25 and 1 of the second.
            Run(1);

            // Local +z is turned to +x, so all motion lands on x. At speed 2 over four
            // quarter-second frames weighted 0.75, 0.5, 0.25 and 1, the distance is 2 × 0.25 × 2.5
            // = 1.25.
            AssertNear(new Vector3(1.25f, 0, 0), mover.transform.localPosition);
        }

        [Fact]
        public void BufferIsBoundAndDispatchedEachFrameAndReleasedOnDisable()
        {
            // The callback given to the ComputeShader below records the x, y and z of the call, so
            // the test can read the last dispatch's group counts.
            var dispatched = (x: 0, y: 0, z: 0);
            var renderer = Inactive("buffer");
            var vfx = renderer.AddComponent<VisualEffect>();
            var simple = StandInEngine.AddComponent<SimpleBufferRenderer>(renderer, ("m_resolution", new Vector2Int(64, 36)),
                ("m_computeShader", new ComputeShader((x, y, z) => dispatched = (x, y, z))), ("m_targetVfx", vfx));
            renderer.SetActive(true);
            // The buffer sits in a non-public field, so it is read by reflection to check its size
            // now and its release after disable.
            var buffer = (GraphicsBuffer)typeof(SimpleBufferRenderer).GetField("m_buffer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(simple);

            Run(0.25f);

            Assert.Equal((64 * 36, 12), (buffer.count, buffer.stride));
            Assert.True(vfx.HasGraphicsBuffer("SourceGraphicsBuffer"));
            Assert.Equal((8, 4, 1), dispatched);
            renderer.SetActive(false);
            Assert.False(buffer.IsValid());
        }

        [Fact]
        public void BufferRendererLogsAnErrorAndDoesNothingWhileAFieldIsUnset()
        {
            var renderer = Inactive("buffer");
            var vfx = renderer.AddComponent<VisualEffect>();
            StandInEngine.AddComponent<SimpleBufferRenderer>(renderer, ("m_targetVfx", vfx));
            renderer.SetActive(true);

            Run(0.25f);

            // Only the VFX is set here; m_resolution and m_computeShader are left unset.
            Assert.Contains("Error: Values not correctly set for SimpleBufferRenderer", Log.ToString());
            Assert.False(vfx.HasGraphicsBuffer("SourceGraphicsBuffer"));
        }
    }
}
