/*
 * Advances action timers until a character is ready, then emits one event that describes the
 * change so the bars can be animated.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Exceptions;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Flow.Strategies
{
    public class TickStrategy : BaseStateStrategy
    {
        private readonly float _maxSpeedBarFillTime;
        private readonly float _speedMultiplier;

        public TickStrategy(PrankModel prankModel) : base(prankModel, EPrankFlowState.Tick)
        {
            // Both global values are read once, when the strategy is created.
            _maxSpeedBarFillTime = prankModel.GlobalDataProvider[EGlobalPrankVariable.MaxSpeedBarFillTime];
            _speedMultiplier = prankModel.GlobalDataProvider[EGlobalPrankVariable.SpeedMultiplier];
        }

        protected override void InternalHandleState()
        {
            var allChars = _prankModel.AllCharacters;

            // The loop below could never end if timers cannot grow. That happens with a zero or
            // negative multiplier, with nobody standing, or when every standing character has
            // speed zero or below. An empty roster also counts as all knocked out.
            if (_speedMultiplier <= 0 || allChars.All(x => x.IsKnockedOut) || allChars.Where(x => !x.IsKnockedOut).All(x => x.Stats.Speed.CurrentValue <= 0))
            {
                throw new PrankGameplayException("Action timer tick loop detected.");
            }
            
            List<float> initialValue = allChars.Select(x => x.ActionTimer).ToList(); 
            while (_prankModel.GetFirstReadyCharacter() == null)
            {
                _prankModel.TickActionTimers();
            }

            // This is the largest rise in any timer, counting only up to 100. Timers at 40 and 10
            // that end at 130 and 55 rise by 60 and 45, so the result is 60, and a fill time of 2
            // gives a duration of 1.2.
            float topVelocity = initialValue.Select((v, i) => BattleMath.Min(100f, allChars[i].ActionTimer) - v).Max();
            float animDuration = _maxSpeedBarFillTime * (topVelocity / 100);
            
            AddFlowEvent(new ActionTimerUpdateFlowEvent(allChars, initialValue, animDuration));
        }

        protected override EPrankFlowState GetNextState()
        {
            return _prankModel.FlowValidator.IsBattleOver ? EPrankFlowState.BattleEnd : EPrankFlowState.TurnStart;
        }        
    }
}
