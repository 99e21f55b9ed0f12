using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// Marks a reward object with the kind of reward it shows, the HUD counter that the reward
    /// goes to.
    /// </summary>
    public class UIRewardFollowReference : MonoBehaviour
    {
        public UIRewardType Type;
    }
}
