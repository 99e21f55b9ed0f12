/*
 * Forwards the GameObject's active state to a serialized bool event: true from OnEnable and false
 * from OnDisable.
 */
using Branevia.Pepe.Common.Events;
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    public class ObjectActivationListener : MonoBehaviour
    {
        [SerializeField]
        private UnityEventBool _setActive;

        private void OnEnable()
        {
            _setActive.Invoke(true);
        }

        private void OnDisable()
        {
            _setActive.Invoke(false);
        }
    }
}
