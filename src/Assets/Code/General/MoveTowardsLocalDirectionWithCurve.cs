/*
 * Moves the object along its direction, rotated by its local rotation, by an amount read from the
 * curve, whose input falls from 1 to 0 interval times per second.
 */
using UnityEngine;

namespace Assets.Code.General
{
    internal class MoveTowardsLocalDirectionWithCurve : MonoBehaviour
    {
        [SerializeField] private Vector3 _direction = Vector3.up;
        [SerializeField] private float _speed = 2f;
        [SerializeField] private AnimationCurve _curve = AnimationCurve.Linear(0, 0, 1, 1);
        [SerializeField] private float _interval = 1;

        private void Update()
        {
            Vector3 directionWorldSpace = transform.localRotation * _direction;

            // With interval 2 at time 0.25 the input is 1 - 0.5 = 0.5.
            float curveValue = _curve.Evaluate(1 - (Time.time * _interval) % 1);

            float movementAmount = curveValue * Time.deltaTime * _speed;

            transform.localPosition +=  directionWorldSpace * movementAmount;
        }
    }
}
