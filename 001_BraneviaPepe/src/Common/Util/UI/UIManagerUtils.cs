using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.UI;
using Branevia.UI.Base;
using Branevia.Util;

namespace Branevia.Pepe.Common.Util.UI
{
    /// <summary>
    /// Questions about the current UI states, and the common state changes.
    /// </summary>
    public static class UIManagerUtils
    {
        public static bool IsAtUIState(string state)
        {
            return UIManager.Instance != null && UIManager.Instance.CurrentStates.Contains(state);
        }

        public static bool IsAtAnyUIState(params string[] states)
        {
            for (int i = 0; i < states.Length; i++)
            {
                if (IsAtUIState(states[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsAtOneOfTheseStates(params string[] states)
        {
            return IsAtAnyUIState(states);
        }

        /// <summary>
        /// The city builder is the only current state (no popup over it).
        /// </summary>
        public static bool IsAtCityBuilderUIStateOnly()
        {
            return IsAtOnly(UIStateConstants.CITY_BUILDER);
        }

        /// <summary>
        /// The home screen is the only current state (no popup over it).
        /// </summary>
        public static bool IsAtHomeScreenUIStateOnly()
        {
            return IsAtOnly(UIStateConstants.HOME);
        }

        /// <summary>
        /// Blocks the UI with the blocker state, with a loading wheel unless showLoading is false.
        /// </summary>
        public static void LockUI(bool showLoading = true)
        {
            UIManager.Instance.ChangeState(showLoading ? UIStateConstants.BLOCKER_LOADING : UIStateConstants.BLOCKER);
        }

        /// <summary>
        /// Leaves the blocker state, if the UI is in one.
        /// </summary>
        public static void UnlockUI()
        {
            Dictionary<string, int> stateMap = UIManager.Instance.PossibleStateMap;
            foreach (string blocker in new[] { UIStateConstants.BLOCKER_LOADING, UIStateConstants.BLOCKER })
            {
                int layer;
                if (IsAtUIState(blocker) && stateMap.TryGetValue(blocker, out layer))
                {
                    UIManager.Instance.DisableLayer(layer);
                }
            }
        }

        /// <summary>
        /// Opens the generic message popup; title and message are localization keys.
        /// </summary>
        public static void MessageBox(string title, string message, Action onOkClick = null, Action onCloseClick = null)
        {
            UIManager.Instance.ChangeState(UIStateConstants.GENERIC_MESSAGE_POPUP, false, new GenericMessagePopupData
            {
                Title = title,
                Message = message,
                OnOkButtonClick = onOkClick,
                OnCloseButtonClick = onCloseClick,
                HasCloseButton = onCloseClick != null
            });
        }

        /// <summary>
        /// An action that brings the given layer back to the state (and context) it is in now, or
        /// leaves it when it is in none.
        /// </summary>
        public static Action CreateChangeToCurrentStateAction(int layer = 0)
        {
            UIManager uiManager = UIManager.Instance;
            string state = null;
            object context = null;
            foreach (KeyValuePair<string, object> current in uiManager.CurrentStateContextMap)
            {
                int stateLayer;
                if (uiManager.PossibleStateMap.TryGetValue(current.Key, out stateLayer) && stateLayer == layer)
                {
                    state = current.Key;
                    context = current.Value;
                }
            }

            return () =>
            {
                if (state != null)
                {
                    UIManager.Instance.ChangeState(state, false, context);
                }
                else
                {
                    UIManager.Instance.DisableLayer(layer);
                }
            };
        }

        /// <summary>
        /// Goes to the city builder as soon as every city region is loaded, waiting in
        /// WAIT_CITY_BUILDER until then.
        /// </summary>
        public static void WaitAllRegionsLoadAndGoToCityBuilder(bool resetData = false, object context = null)
        {
            if (CityManager.AllRegionsLoaded)
            {
                UIManager.Instance.ChangeState(UIStateConstants.CITY_BUILDER, resetData, context);
                return;
            }

            UIManager.Instance.ChangeState(UIStateConstants.WAIT_CITY_BUILDER);
            EventProxy.StartCoroutine(GoToCityBuilderWhenLoaded(resetData, context));
        }

        private static IEnumerator GoToCityBuilderWhenLoaded(bool resetData, object context)
        {
            while (!CityManager.AllRegionsLoaded)
            {
                yield return null;
            }

            UIManager.Instance.ChangeState(UIStateConstants.CITY_BUILDER, resetData, context);
        }

        private static bool IsAtOnly(string state)
        {
            if (UIManager.Instance == null)
            {
                return false;
            }

            List<string> states = UIManager.Instance.CurrentStates;
            return states.Count == 1 && states[0] == state;
        }
    }
}
