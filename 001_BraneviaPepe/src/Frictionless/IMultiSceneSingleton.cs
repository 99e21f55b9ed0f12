using System.Collections;
using UnityEngine;

namespace Frictionless
{
    public interface IMultiSceneSingleton
    {
        /// <summary>
        /// This is a call back provided in case the object needs a chance to "rebind"
        /// itself to events in the future load scene
        /// </summary>
        /// <returns>IEnumerator continuation handle</returns>
        IEnumerator HandleNewSceneLoaded();
    }
}
