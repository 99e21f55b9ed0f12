/*
 * Per-effect settings: limit bypass, priority, the event-driving timeline clip and the material
 * color.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback
{
    [System.Serializable]
    public class FeedbackAssetHolder
    {
        public bool ForcePlay;
        public int Priority;
        public AnimationClip TimelineClip;
        public Color ColorChange;
    }
}
