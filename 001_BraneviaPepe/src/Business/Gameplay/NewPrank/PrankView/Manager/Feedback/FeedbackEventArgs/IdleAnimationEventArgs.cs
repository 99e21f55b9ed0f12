/*
 * Idle animation request: the target's identifier, the state name from the command, and the change
 * count.
 */
using System;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.FeedbackEventArgs
{
    public class IdleAnimationEventArgs : EventArgs
    {
        public string SceneObjectId;
        public string IdleStateName;
        public int ChangeAmount;
    }
}
