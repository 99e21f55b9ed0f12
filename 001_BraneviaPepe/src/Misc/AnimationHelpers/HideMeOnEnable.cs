/*
 * Sets its CanvasGroup alpha to 0 every time it is enabled, so the object starts invisible until
 * something else raises the alpha.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Branevia.Pepe.Misc.AnimationHelpers
{
    [RequireComponent(typeof(CanvasGroup))]
    public class HideMeOnEnable : MonoBehaviour
    {
        private CanvasGroup _hideMyCanvas;
        private void OnEnable()
        {
            if (_hideMyCanvas == null)
            {
                _hideMyCanvas = GetComponent<CanvasGroup>();
            }

            _hideMyCanvas.alpha = 0;
        }
    }
}
