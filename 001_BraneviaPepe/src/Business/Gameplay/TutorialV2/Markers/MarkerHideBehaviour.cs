/*
 * Keeps a marker's GameObject hidden until the tutorial may show it. While TutorialManagerV2
 * cannot activate the marker and the on-rails tutorial is not complete, the object is deactivated.
 * The component then waits for that marker's activation message or a tutorial-finished message;
 * either one reactivates the object and removes the component. When the marker can be activated,
 * or the tutorial is complete, the component removes itself and leaves the object active.
 */
using Branevia.Messaging;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers
{
    [RequireComponent(typeof(ITutorialMarker))]
    public class MarkerHideBehaviour : MonoBehaviour
    {
        /// <summary>
        /// This limits how many times OnEnable may run while realtimeSinceStartup reads the same
        /// value.
        /// </summary>
        private const int _maxAttempts = 3;
        private ITutorialMarker _marker;
        private TutorialFacade _tutorialFacade;

        private bool _waitingMessage;
        private float _lastAttemptTime;
        private int _attempts;

        /// <summary>
        /// Removes both listeners however the component goes away, whether through Activate, a
        /// self-destroy in CheckMarker, or destruction of the object.
        /// </summary>
        private void OnDestroy()
        {
            MessageRouter.RemoveListener<TutorialMarkerActivatedMessage>(OnMarkerActivated);
            MessageRouter.RemoveListener<TutorialFinishedMessage>(OnTutorialFinished);
        }

        private void OnEnable()
        {
            if (_marker == null)
            {
                _marker = GetComponent<ITutorialMarker>();
            }

            if (_tutorialFacade == null)
            {
                _tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            }

            // The counter resets whenever the clock reading has moved on. For example, four
            // enables at one reading give attempts 1, 2 and 3, which run the check, and a fourth
            // that logs an error and skips it.
            if (!Mathf.Approximately(_lastAttemptTime, Time.realtimeSinceStartup))
            {
                _attempts = 0;
                _lastAttemptTime = Time.realtimeSinceStartup;
            }

            _attempts++;
            if (_attempts > _maxAttempts)
            {
                Debug.LogErrorFormat("Fail to hide marker {0}", _marker.GetMarker());
                return;
            }

            CheckMarker();
        }

        private void CheckMarker()
        {
            var canActivateMarker = TutorialManagerV2.Instance.CanActivateMarker(_marker.GetMarker());
            if (!canActivateMarker && !_tutorialFacade.OnRailsTutorialCompleted)
            {
                gameObject.SetActive(false);
                // The listeners are added once, so repeated hiding does not subscribe twice.
                if (_waitingMessage)
                {
                    return;
                }
                MessageRouter.AddListener<TutorialMarkerActivatedMessage>(OnMarkerActivated);
                MessageRouter.AddListener<TutorialFinishedMessage>(OnTutorialFinished);
                _waitingMessage = true;
            }
            else
            {
                Destroy(this);
            }
        }

        /// <summary>
        /// LateUpdate runs only while the object is active, so this catches a marker that other
        /// code turned back on. Once the object is hidden, only the messages bring it back.
        /// </summary>
        private void LateUpdate()
        {
            CheckMarker();
        }

        private void OnMarkerActivated(TutorialMarkerActivatedMessage message)
        {
            if (message.ActivatedMarker == _marker.GetMarker())
            {
                Activate();
            }
        }

        private void OnTutorialFinished(TutorialFinishedMessage obj)
        {
            // Any finished tutorial message shows the marker, whatever the step.
            Activate();
        }

        private void Activate()
        {
            gameObject.SetActive(true);
            Destroy(this);
        }
    }
}
