/*
 * Reports the device's live network reachability directly from Unity's
 * Application.internetReachability, behind the IInternetReachability interface.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.AssetFileSystem.InternetReachability
{
    public class DeviceInternetReachability : IInternetReachability
    {
        public DeviceInternetReachability()
        {
        }
        
        public NetworkReachability Reachability
        {
            get
            {
                return Application.internetReachability;
            }
        }
    }
}
