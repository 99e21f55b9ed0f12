/*
 * Wraps application settings under the names UnityEngine.Application uses: a settable background
 * loading ThreadPriority and a read-only version string.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
    public interface IApplication
    {
        ThreadPriority backgroundLoadingPriority { get; set; }
        string version { get; }
    }
}
