/*
 * Handles the wait-for-input battle state. It works out which opposing characters the turn owner
 * may target, split into valid, taunting and hidden sets, and sends them out in one flow event.
 * The state then always moves on to Prank.
 */
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Flow.Strategies
{
    public class WaitForInputStrategy : BaseStateStrategy
    {
        public WaitForInputStrategy(PrankModel prankModel) : base(prankModel, EPrankFlowState.WaitForInput) { }

        protected override void InternalHandleState()
        {
            var attacker = _prankModel.TurnOwner;
            var targetValidator = _prankModel.TargetValidator;
            var validTargets = PooledList<PrankCharacter>.Get();
            var tauntTargets = PooledList<PrankCharacter>.Get();
            var stealthTargets = PooledList<PrankCharacter>.Get();
            // The three lists are filled, not replaced. Valid holds the opponents that may be
            // picked, taunt holds the taunters that limit that choice, and stealth holds hidden
            // opponents, which are skipped unless nothing else remains.
            targetValidator.GetTargetsFor(attacker, validTargets, tauntTargets, stealthTargets);
            
            var prankEvent = new WaitForInputPrankFlowEvent(attacker, validTargets, tauntTargets, stealthTargets);
            AddFlowEvent(prankEvent);
            
            // The pooled lists are handed back only after the event has been built and queued.
            validTargets.Dispose();
            tauntTargets.Dispose();
            stealthTargets.Dispose();
        }
        
        protected override EPrankFlowState GetNextState() => EPrankFlowState.Prank;
    }
}
