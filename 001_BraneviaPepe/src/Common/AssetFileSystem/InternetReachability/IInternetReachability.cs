/*
 * Exposes the current UnityEngine NetworkReachability value.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.AssetFileSystem.InternetReachability
{
    public interface IInternetReachability
    {
        NetworkReachability Reachability { get; }
    }
}
