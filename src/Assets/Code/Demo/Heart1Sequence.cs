/*
 * Keeps the visual effect's turbulence property at 0 until the set number of seconds after the
 * object is enabled, then sets it to 0.5 on every later frame; re-enabling restarts the delay.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.VFX;

namespace Assets.Code.Demo
{
    class Heart1Sequence : MonoBehaviour
    {

        [SerializeField] private VolumeProfile _profile;
        [SerializeField] private VisualEffect _vfx;
        [SerializeField] private float _turbulenceStartTime = 4;

        private float _sequenceStartTime;

        private void Awake()
        {
            _vfx.SetFloat("TurbulenceIntensity", 0);
        }

        private void OnEnable()
        {
            _sequenceStartTime = Time.time;
            _vfx.SetFloat("TurbulenceIntensity", 0);
        }

        void Update()
        {
            if (Time.time - _sequenceStartTime >= _turbulenceStartTime)
            {
                _vfx.SetFloat("TurbulenceIntensity", .5f);
            }
        }
    }
}
