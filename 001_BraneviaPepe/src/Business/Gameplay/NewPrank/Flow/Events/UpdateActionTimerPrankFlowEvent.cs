/*
 * Flow event listing the characters whose action timers changed and how long their bar animation
 * should run.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{
    public class UpdateActionTimerPrankFlowEvent : BasePrankFlowEvent
    {
        public IList<PrankCharacter> Characters;
        public float AnimationDuration;
    }
}
