/*
 * Reports whether the device has any network reachability. It also shows a no-internet popup
 * through the UI manager and returns a Coroutine that a caller can yield on until the popup has
 * been dismissed.
 */
using System.Collections;
using System.Diagnostics;
using Branevia.UI.Base;
using UnityEngine;
using Branevia.Pepe.Common.AssetFileSystem.InternetReachability;
using Branevia.Util;
using Debug = UnityEngine.Debug;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public class ConnectionStatus : IConnectionStatus
    {
        private readonly IInternetReachability _internetReachability;

        public ConnectionStatus()
        {
            _internetReachability = new DeviceInternetReachability();
        }

        public bool HasConnection
        {
            get { return _internetReachability.Reachability != NetworkReachability.NotReachable; }
        }
        
        public Coroutine ShowNoInternetPopup()
        {
            return EventProxy.StartCoroutine(ShowNoInternetPopupCoroutine());
        }

        private IEnumerator ShowNoInternetPopupCoroutine()
        {
            // Polls once a frame until the UI manager has registered the popup state, so the state
            // change is requested only after the state exists.
            while (!UIManager.Instance.PossibleStateMap.ContainsKey("NO_INTERNET_POPUP"))
            {
                yield return null;
            }
            
            UIManager.Instance.ChangeState("NO_INTERNET_POPUP");

            yield return null;

            // The coroutine completes only once the popup state has left the current states.
            while (UIManager.Instance.CurrentStates.Contains("NO_INTERNET_POPUP"))
            {
                yield return null;
            }
        }
    }
}
