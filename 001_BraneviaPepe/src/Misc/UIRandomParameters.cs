/*
 * Gives each enabled animated UI piece random drift, direction and speed parameters. It fires the
 * "collect" trigger after a random delay, or earlier when a SetInputMessage switches input to
 * anything other than CityInput. The listener is added on enable and removed on disable. The
 * canvas sorting order follows CanvasPriority every frame.
 */
using UnityEngine;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Transition;
using Branevia.Messaging;

namespace Branevia.Pepe.Misc {
    [RequireComponent(typeof(Animator), typeof(Canvas))]
    public class UIRandomParameters : MonoBehaviour {

        public float MinAutoCollectTime = 2;
        public float MaxAutoCollectTime = 3;
        public float CanvasPriority;

        private float _autoCollectTime;

        private float _randomLeftRight;
        private float _randomTopDown;
        private float _randomSpeed;

        private Animator _myAnimator;
        private Canvas _myCanvas;

        private void OnEnable () {
            _randomLeftRight = Random.Range(-1f,1f);
            _randomTopDown = Random.Range(-1f, 1f);
            // The float Range includes both ends, so speed spans 0.85 to 1.25.
            _randomSpeed = Random.Range(.85f,1.25f);
            _autoCollectTime = Random.Range(MinAutoCollectTime, MaxAutoCollectTime);

            _myAnimator = GetComponent<Animator>();
            _myCanvas = GetComponent<Canvas>();

            _myAnimator.SetFloat("left_right", _randomLeftRight);
            _myAnimator.SetFloat("top_down", _randomTopDown);
            _myAnimator.SetFloat("drop_speed", _randomSpeed);

            MessageRouter.AddListener<SetInputMessage>(InputChanged);
            // The call is scheduled by method name, and Invoke counts scaled time.
            Invoke("AutoCollect", _autoCollectTime);
        }

        private void OnDisable() {
            MessageRouter.RemoveListener<SetInputMessage>(InputChanged);
        }

        void LateUpdate() {
            // The cast truncates toward zero, e.g. 2.9 gives order 2.
            _myCanvas.sortingOrder = (int)CanvasPriority;
        }

        void AutoCollect() {
            _myAnimator.SetTrigger("collect");
        }

        void InputChanged(SetInputMessage messageObject) {
            // Any input other than city input collects at once.
            if (messageObject.Input != InputSystem.CityInput) {
                StopAllCoroutines();
                _myAnimator.SetTrigger("collect");
            }
        }
    }
}
