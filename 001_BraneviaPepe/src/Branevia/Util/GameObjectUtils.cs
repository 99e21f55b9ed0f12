using UnityEngine;

namespace Branevia.Util
{
    public static class GameObjectUtils
    {
        /// <summary>
        /// Puts the object and everything below it on the layer.
        /// </summary>
        public static void SetLayerRecursive(this GameObject gameObject, int layer)
        {
            if (gameObject == null)
            {
                return;
            }

            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                SetLayerRecursive(child.gameObject, layer);
            }
        }
    }
}
