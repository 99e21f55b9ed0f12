/*
 * Flips its own GameObject between active and inactive on each call of the toggle method.
 */
namespace Branevia.Pepe.Business.UI
{
    using UnityEngine;

    public class DebugToggleGameObjectActive : MonoBehaviour
    {
        public void ToggleGameObjectSetActive()
        {
            if (this.gameObject != null)
            {
                this.gameObject.SetActive(!this.gameObject.activeSelf);
            }
        }
    }
}
