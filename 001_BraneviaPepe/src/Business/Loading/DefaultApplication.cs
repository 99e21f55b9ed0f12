/*
 * Exposes Unity's Application background loading priority and version through IApplication,
 * reading and writing the engine values directly with no caching, so a set takes effect at once.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
    public class DefaultApplication : IApplication
    {
        public ThreadPriority backgroundLoadingPriority
        {
            get
            {
                return Application.backgroundLoadingPriority;
            }
            set
            {
                Application.backgroundLoadingPriority = value;
            }
        }

        public string version
        {
            get
            {
                return Application.version;
            }
        }
    }
}
