/*
 * Component whose Reachability returns the Inspector-set value while _useFakeReachability is
 * ticked, and otherwise the device's real Application.internetReachability; the set value starts
 * as local-area-network reachability.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.AssetFileSystem.InternetReachability
{
    public class EditorInternetReachabilityControl : MonoBehaviour
    {
        [SerializeField]
        private bool _useFakeReachability;
        [SerializeField]
        private NetworkReachability _reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public NetworkReachability Reachability
        {
            get
            {
                return _useFakeReachability
                    ? _reachability
                    : Application.internetReachability;
            }
        }
    }
}
