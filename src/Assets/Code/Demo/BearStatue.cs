/*
 * Pushes the object's child renderers outward from a local center and turns them toward that
 * direction, by an amount set in the inspector or, in automatic mode, derived from the camera's
 * horizontal distance, which also sets the light. Awake saves rest positions and Update rebuilds
 * every offset from them, so nothing accumulates across frames.
 */
using Assets.Code.EffectSynch;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Code.Demo
{

    class BearStatue : MonoBehaviour
    {

        [SerializeField] private Light _light;
        [SerializeField] private float _distance;
        [SerializeField] private bool _automaticDistance;
        [SerializeField] private Vector3 _centerOffset = Vector3.zero;

        private Dictionary<Renderer, Vector3> _originalPositions = new Dictionary<Renderer, Vector3>();

        private void Awake()
        {
            var renderers = GetComponentsInChildren<Renderer>().ToList();

            foreach(var renderer  in renderers) 
            {

                _originalPositions.Add(renderer, renderer.transform.localPosition);
            }     

        }

        void Update()
        {
            if(_automaticDistance)
            {
                Vector3 cameraFlatPosition = new Vector3(Camera.main.transform.position.x, 0, Camera.main.transform.position.z);
                Vector3 myFlatPosition = new Vector3(transform.position.x, 0, transform.position.z);

                float cameraDistance = Vector3.Distance(cameraFlatPosition, myFlatPosition);

                // Camera 6 units away gives (15 - 6) / 1.5 = 6; 15 units or more gives 0, and the
                // peak at 0 units is 10.
                _distance = Mathf.Clamp((15 - cameraDistance) / 1.5f, 0, 20);

                _light.intensity = _distance * 50000000;
            }

            foreach (var renderer in _originalPositions.Keys) 
            {         
                Vector3 direction = (_originalPositions[renderer] - _centerOffset).normalized;

                renderer.transform.localPosition = _originalPositions[renderer] + direction * _distance;

                // Quaternion.Lerp clamps its factor, so renderers fully face outward once the
                // spread reaches 3.
                renderer.transform.localRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.LookRotation(direction), _distance / 3);
            }
        }
    }
}
