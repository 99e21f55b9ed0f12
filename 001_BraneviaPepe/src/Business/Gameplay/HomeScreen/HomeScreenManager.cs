/*
 * Turns the UI manager's before-change notifications into two events: one when the home screen is
 * about to be left and one when it is entered. Only the first instance is stored in Instance and
 * subscribes to the UI manager, so the events fire only while that instance lives.
 */
using System;

using Branevia.Pepe.Common.Util.UI;
using Branevia.UI.Base;

using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen
{
    public sealed class HomeScreenManager : MonoBehaviour
    {
        #region Public members

        public static HomeScreenManager Instance { get; private set; }

        public event Action OnEnterHomeScreenEvent;
        public event Action OnBeforeLeaveHomeScreenEvent;

        #endregion

        #region Unity callbacks

        void Awake()
        {
            // A second copy destroys its own object and returns before subscribing, so only one
            // instance ever listens.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            UIManager.Instance.OnBeforeViewStateChange += OnStateChangeCallback;
        }

        void OnDestroy()
        {
            // A copy that never became Instance never subscribed, so it must neither unsubscribe
            // nor clear the live instance.
            if (Instance != this)
            {
                return;
            }

            Instance = null;
            UIManager.Instance.OnBeforeViewStateChange -= OnStateChangeCallback;
        }

        #endregion

        #region Private members

        private void OnStateChangeCallback(string old, string current, int layer, object context)
        {
            // On layer 0, leaving HOME is checked first, so a change whose old and new states are
            // both HOME raises only the leave event.
            if (layer == 0)
            {
                if (string.Equals(old, "HOME", StringComparison.Ordinal))
                {
                    OnBeforeLeaveHomeScreenEvent?.Invoke();
                }
                else if (string.Equals(current, "HOME", StringComparison.Ordinal))
                {
                    OnEnterHomeScreenEvent?.Invoke();
                }
            }
            else if (UIManagerUtils.IsAtUIState("HOME"))
            {
                if (string.Equals(current, "NONE", StringComparison.Ordinal))
                {
                    // Means we open a popup over a minihome state.
                    OnEnterHomeScreenEvent?.Invoke();
                }
                else
                {
                    // Used when we open mini shop, mini quests, etc
                    OnBeforeLeaveHomeScreenEvent?.Invoke();
                }
            }
        }

        #endregion
    }
}
