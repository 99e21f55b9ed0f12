/*
 * Returns a ScrollRect to its start position, left and top. This happens on enable when
 * configured, when the component is disabled, and on a ScrollRectResetMessage, which can also
 * switch scrolling on or off. The message listener is added in OnEnable and removed in OnDisable.
 */
using System.Collections;
using Branevia.Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectReset : MonoBehaviour
    {

        [SerializeField]
        private bool _forceResetOnEnable;

        private ScrollRect _scrollRect;

        [SerializeField]
        private bool _listenScrollRectResetMessage = true;

        private void OnEnable()
        {
            _scrollRect = GetComponent<ScrollRect>();

            if (_forceResetOnEnable)
            {
                ResetPosition();
            }

            if (_listenScrollRectResetMessage)
            {
                MessageRouter.AddListener<ScrollRectResetMessage>(HandleScrollRectResetMessage);
            }
        }

        private void OnDisable()
        {
            // The position is reset only when this component is disabled while its object stays
            // active; a deactivated object keeps its scroll position.
            if (gameObject.activeInHierarchy)
            {
                ResetPosition();
            }

            // set to null in order to stop HandleScrollRectResetMessage from running if it is called before HandleScrollRectResetCR
            _scrollRect = null;

            if (_listenScrollRectResetMessage)
            {
                MessageRouter.RemoveListener<ScrollRectResetMessage>(HandleScrollRectResetMessage);
            }
        }

        private void ResetPosition()
        {
            // A horizontal value of 0 is the left end and a vertical value of 1 is the top.
            if (_scrollRect.horizontal)
            {
                _scrollRect.horizontalNormalizedPosition = 0;
            }
            if (_scrollRect.vertical)
            {
                _scrollRect.verticalNormalizedPosition = 1;
            }
        }

        private void HandleScrollRectResetMessage(ScrollRectResetMessage message)
        {
            // Ignores messages that arrive after OnDisable cleared the reference or while the
            // object is inactive.
            if (_scrollRect == null || !gameObject.activeSelf)
            {
                // already disabled.
                return;
            }

            StartCoroutine(HandleScrollRectResetCR(message));
        }

        private IEnumerator HandleScrollRectResetCR(ScrollRectResetMessage message)
        {
            if (message.ResetScrollPosition)
            {
                ResetPosition();
            }

            // Scrolling is enabled or disabled one frame after the position reset.
            yield return null;

            _scrollRect.enabled = message.EnableScrollMovement;
        }
    }

}
