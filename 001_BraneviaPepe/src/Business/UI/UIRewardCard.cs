using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// A reward card of a reward list: it stands on the grid point that its popup hands it, the
    /// card's slot in the reward grid.
    /// </summary>
    public class UIRewardCard : MonoBehaviour
    {
        public RectTransform gridPoint;

        private void LateUpdate()
        {
            if (gridPoint != null)
            {
                transform.position = gridPoint.position;
            }
        }
    }
}
