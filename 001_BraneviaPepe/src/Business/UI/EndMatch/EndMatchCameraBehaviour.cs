/*
 * Moves the end-match camera from its current pose to a set position, and optionally a rotation,
 * after a delay, then runs a callback. StartShowCrate takes the prank view's current camera,
 * snapshots its pose and settings, and enables the component. Update advances progress each frame
 * and calls Finish once progress reaches 1, which invokes the callback and disables the component
 * again.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank;
using Frictionless;
using System;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.EndMatch
{
    public class EndMatchCameraBehaviour : MonoBehaviour
    {
        public Vector3 TargetPosition = new Vector3(0f, 1.6f, -11f);
        public Vector3 FinalRotation = Vector3.zero;
        public bool UseRotation = false;
        public float TimeToComplete = 1f;
        public float StartDelay = 1.5f;

        private Transform _cameraTransform;
        private Vector3 _initialPosition;
        private Vector3 _finalPosition;

        private Quaternion _initialRotation;

        private float _speed;
        private float _delay;
        private float _currentTime;
        private bool _useRotation;

        private Action _callback;

        public void StartShowCrate(Action callback)
        {
            var prankView = ServiceFactory.Instance.Resolve<NewPrankFacade>().PrankView;
            _cameraTransform = prankView.MaestroCamera.CurrentCamera.transform;
            _initialPosition = _cameraTransform.position;
            _finalPosition = TargetPosition;
            _initialRotation = _cameraTransform.rotation;
            // Progress per second: TimeToComplete 0.5 gives 2, finishing in half a second, and a
            // zero or negative time falls back to a one-second move.
            _speed = TimeToComplete > 0f ? 1f / TimeToComplete : 1f;
            _delay = StartDelay;
            _useRotation = UseRotation;
            _currentTime = 0f;
            _callback = callback;
            enabled = true;
        }
        
        public void Update()
        {
            // With no camera captured, as before StartShowCrate has run, the component turns
            // itself off.
            if (_cameraTransform == null)
            {
                enabled = false;
                return;
            }

            if (_delay > 0f)
            {
                _delay -= Time.deltaTime;
            }
            else
            {
                _currentTime += Time.deltaTime * _speed;
                // Vector3.Slerp blends direction and length, so the path arcs around the world
                // origin instead of running straight; progress is capped at 1.
                _cameraTransform.position = Vector3.Slerp(_initialPosition, _finalPosition, Mathf.Min(_currentTime, 1f));
                if(_useRotation)
                {               
                    // FinalRotation is read every frame, unlike TargetPosition, which was copied
                    // at start.
                    _cameraTransform.rotation = Quaternion.Slerp(_initialRotation, Quaternion.Euler(FinalRotation), Mathf.Min(_currentTime, 1f));
                }


                if (_currentTime >= 1f)
                {
                    Finish();
                }
            }
        }

        private void Finish()
        {
            if (_callback != null)
            {
                _callback.Invoke();
            }

            enabled = false;
        }
    }
}
