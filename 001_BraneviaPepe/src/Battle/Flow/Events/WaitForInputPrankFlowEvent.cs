/*
 * Asks listeners for the turn owner's action and offers the valid, taunt and stealth target lists.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Flow.Events
{
    public class WaitForInputPrankFlowEvent : BasePrankFlowEvent
    {
        public PrankCharacter TurnOwner;
        public List<PrankCharacter> ValidTargets;
        public List<PrankCharacter> TauntTargets;
        public List<PrankCharacter> StealthTargets;

        public WaitForInputPrankFlowEvent(PrankCharacter turnOwner, List<PrankCharacter> validTargets, List<PrankCharacter> tauntTargets, List<PrankCharacter> stealthTargets)
        {
            TurnOwner = turnOwner;
            // Each list is copied, so later changes to the caller's lists leave this event
            // unchanged. A null list makes the List constructor throw.
            ValidTargets = new List<PrankCharacter>(validTargets);
            TauntTargets = new List<PrankCharacter>(tauntTargets);
            StealthTargets = new List<PrankCharacter>(stealthTargets);
        }

        /// <summary>
        /// Only code in the same assembly can assign the input delegate after construction.
        /// </summary>
        public BattleInputDelegate Input { get; internal set; }
    }
}
