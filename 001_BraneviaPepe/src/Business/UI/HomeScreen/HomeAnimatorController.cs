/*
 * Calls DoTransition on every UIAnimationTransition of this GameObject, with true on entering the
 * home screen and false on leaving it, each time after _triggerDelay seconds. Start collects the
 * transitions and subscribes to SetInputMessage. If the UI is already in the HOME state, Start
 * triggers them at once; later changes come from input messages.
 */
using System.Collections;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Transition;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.Animation;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.HomeScreen
{
    public class HomeAnimatorController : MonoBehaviour
    {
        /// <summary>
        /// Last known home state; a message triggers the transitions only when it flips this value.
        /// </summary>
        private bool _atHomeScreen;

        private UIAnimationTransition[] _remoteTransitions;

        [SerializeField]
        private float _triggerDelay;

        private void Start()
        {
            _remoteTransitions=base.GetComponents<UIAnimationTransition>();
            MessageRouter.AddListener<SetInputMessage>(OnInputChanged);
            _atHomeScreen=UIManagerUtils.IsAtUIState("HOME");
            if(_atHomeScreen)
            {
                EventProxy.StartCoroutine(SetTrigger(true));
            }
        }

        private void OnDestroy()
        {
            // Removes the listener that Start added.
            MessageRouter.RemoveListener<SetInputMessage>(OnInputChanged);
        }

        private IEnumerator SetTrigger(bool transition)
        {
            // Each coroutine keeps its own flag, so quick toggles play out in order after their
            // delays.
            yield return new WaitForSeconds(_triggerDelay);
            for(int i=0;i<_remoteTransitions.Length;i++)
            {
                _remoteTransitions[i].DoTransition(transition);
            }
        }

        private void OnInputChanged(SetInputMessage obj)
        {
            if(_atHomeScreen!=(obj.Input==InputSystem.HomeInput))
            {
                _atHomeScreen=(obj.Input==InputSystem.HomeInput);
                EventProxy.StartCoroutine(SetTrigger(_atHomeScreen));
            }
        }
    }
}
