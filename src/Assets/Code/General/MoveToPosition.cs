/*
 * Each frame moves the object toward the target twice: a Lerp covering deltaTime times speed of
 * the gap, then a SmoothDamp from that point using the stored velocity.
 */
using UnityEngine;

namespace Assets.Code.General
{
    internal class MoveToPosition : MonoBehaviour
    {
        public Vector3 _target;
        public float _speed = 2f;
        public float _smoothTime = 0.5f;
        private Vector3 _velocity = Vector3.zero;

        private void Update()
        {
            transform.position = Vector3.Lerp(transform.position, _target, Time.deltaTime * _speed);

            transform.position = Vector3.SmoothDamp(transform.position, _target, ref _velocity, _smoothTime);
        }
    }
}
