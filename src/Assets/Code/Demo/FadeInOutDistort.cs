/*
 * Drives the distortion effect's blend factor in a volume profile from the moment the object is
 * enabled: it starts at 1, then follows 1 minus the curve times the max weight over the fade time
 * and holds. Disabling resets it and turns the effect off.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Assets.Code.Demo
{
    class FadeInOutDistort : MonoBehaviour
    {
        [SerializeField] private Volume _volume;
        [SerializeField] private float _fadeTime;
        [SerializeField] private float _distortMaxWeight = 1f;
        [SerializeField] private AnimationCurve _fadeCurve;
        [SerializeField] private float _distortIntensity;

        private float _fadeStartTime;
        private DomainWarpDistort _distort;

        private void Awake()
        {
            _volume.sharedProfile.TryGet(out _distort);
        }

        private void OnEnable()
        {
            _fadeStartTime = Time.time;
            _distort.intensity.value = _distortIntensity;
            _distort.blendFactor.value = 1;
            _distort.active = true;
        }

        private void OnDisable()
        {
            _distort.blendFactor.value = 1;
            _distort.active = false;
        }

        void Update()
        {
            float fadeTimeForward = (Time.time - _fadeStartTime) / _fadeTime;
            fadeTimeForward = Mathf.Clamp01(fadeTimeForward);

            // Fade time 2, one second in gives 0.5, so a linear curve with max weight 1 sets a
            // blend factor of 0.5.
            float fadeIn = 1 - (_fadeCurve.Evaluate(fadeTimeForward) * _distortMaxWeight);

            _distort.blendFactor.value = fadeIn;
        }
    }
}
