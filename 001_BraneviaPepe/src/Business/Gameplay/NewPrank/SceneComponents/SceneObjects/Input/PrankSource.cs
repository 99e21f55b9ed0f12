using System;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Input
{
    /// <summary>
    /// The marker under the character whose turn it is.
    /// </summary>
    public class PrankSource : MonoBehaviour
    {
        /// <summary>
        /// Raised when the marker has hidden itself.
        /// </summary>
        public event EventHandler PrankSourceHidden;

        public void Translate(Vector3 position)
        {
            transform.position = position;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            PrankSourceHidden?.Invoke(this, EventArgs.Empty);
        }
    }
}
