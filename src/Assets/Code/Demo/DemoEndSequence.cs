/*
 * Plays the closing sequence each time the object is enabled: it snaps the character to its GetUp
 * animation, fades the UI group in from 2 seconds, and fades a black panel over the screen from 18
 * seconds, all timed from enable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Demo
{
    class DemoEndSequence : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        private float _sequenceStartTime;
        [SerializeField] private Image _fadeoutPanel;
        [SerializeField] private Animator _characterAnimator;

        private void OnAwake()
        {
            _canvasGroup.alpha = 0;
        }

        private void OnEnable()
        {
            _sequenceStartTime = Time.time;

            _canvasGroup.alpha = 0;
            _fadeoutPanel.color = new Color(0, 0, 0, 0);

            _characterAnimator.CrossFade("GetUp", 0);
        }

        void Update()
        {
            if(Time.time - _sequenceStartTime >= 2)
            {
                // At 3 seconds alpha is 0.5; it reaches 1 at 4 seconds.
                _canvasGroup.alpha = (Time.time - _sequenceStartTime - 2) / 2f;
            }


            if (Time.time - _sequenceStartTime >= 18)
            {
                _fadeoutPanel.color = new Color(0, 0, 0, (Time.time - _sequenceStartTime - 18) / 1f);
            }
        }
    }
}
