/*
 * MonoBehaviour whose CollectHit method takes no action when called.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha.Rewards
{
    public class AnimationHitListener : MonoBehaviour
    {
        public void CollectHit()
        {
        }
    }
}
