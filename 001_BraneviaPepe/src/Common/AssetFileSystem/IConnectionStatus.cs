/*
 * Reports whether there is a connection, and shows a no-internet popup as a Coroutine that callers
 * can yield on.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public interface IConnectionStatus
    {
        bool HasConnection { get; }
        Coroutine ShowNoInternetPopup();
    }
}
