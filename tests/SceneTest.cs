using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in engine's time and scene are global.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test builds its scene on the stand-in engine, reads the log it writes and unloads the scene.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        protected readonly StringWriter Log = new StringWriter();

        protected SceneTest()
        {
            Console.SetOut(Log);
        }

        public void Dispose()
        {
            StandInEngine.Reset();
            Console.SetOut(_console);
        }

        /// <summary>
        /// A GameObject set up inactive, so that its scripts wake when the test activates it.
        /// </summary>
        protected static GameObject Inactive(string name = "GameObject")
        {
            var gameObject = new GameObject(name);
            gameObject.SetActive(false);
            return gameObject;
        }

        protected static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.Equal(0, Vector3.Distance(expected, actual), 3);
        }

        protected static void Run(float seconds, float step = 0.25f)
        {
            for (int i = 0; i < MathF.Round(seconds / step); i++)
            {
                StandInEngine.Frame(step);
            }
        }
    }
}
