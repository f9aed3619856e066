/*
 * Holds the volume's fixed exposure at 3.5 until 35 seconds after enable, then over the next 3
 * seconds lowers it toward -5 while raising the final light's intensity; disabling restores 3.5.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace Assets.Code.Demo
{
    class LaLaLandSequence : MonoBehaviour
    {

        private float _sequenceStartTime;
        [SerializeField] private GameObject _finalLightGO;
        [SerializeField] private Volume _volume;
        private Exposure _exposure;

        private void Awake()
        {
            _sequenceStartTime = Time.time;
            _volume.sharedProfile.TryGet(out _exposure);
            _exposure.fixedExposure.value = 3.5f;
        }

        private void OnEnable()
        {
            _sequenceStartTime = Time.time;
            _exposure.fixedExposure.value = 3.5f;
        }

        void Update()
        {
            if (Time.time - _sequenceStartTime >= 35)
            {
                var light = _finalLightGO.GetComponent<Light>();
                // alpha is not clamped: at 36.5 seconds it is 0.5, giving intensity 35000 and
                // exposure -0.75; past 38 seconds exposure stays at -5 because Mathf.Lerp clamps,
                // while intensity keeps rising.
                var alpha = (Time.time - _sequenceStartTime - 35) / 3f;
                light.intensity = 10000 + 50000 * alpha;
                _exposure.fixedExposure.Override(Mathf.Lerp(3.5f, -5f, alpha));

            }
        }

        private void OnDisable()
        {
            _exposure.fixedExposure.value = 3.5f;
        }
    }
}
