/*
 * Advances every action timer until some character is ready. It then emits one update event whose
 * animation length scales with the largest bar gain.
 */
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Strategies
{
    public class TickStrategy : BaseStateStrategy
    {
        private readonly float _maxSpeedBarFillTime;
        
        public TickStrategy(PrankModel prankModel) : base(prankModel, EPrankMaestroStates.Tick)
        {
            // The fill time is read once at construction and kept for the life of this instance.
            _maxSpeedBarFillTime = prankModel.GetGlobalVariableValue(DataImport.EGlobalPrankVariable.MaxSpeedBarFillTime);
        }

        protected override void InternalHandleState()
        {
            var allChars = _prankModel.AllCharacters;
            var prevValues = allChars.Select(x => x.ActionTimer).ToList();

            while (_prankModel.GetFirstReadyCharacter() == null)
            {
                _prankModel.TickActionTimers();
            }

            // Each character's gain is capped at a full bar of 100. A timer going from 40 to 130
            // counts as 60, so with a fill time of 2 the animation lasts 1.2.
            var maxSecsToFill = prevValues.Select((v, i) => Mathf.Min(100f, allChars[i].ActionTimer) - v).Max();
            var animationDuration = _maxSpeedBarFillTime * (maxSecsToFill / 100f);

            AddFlowEvent(new UpdateActionTimerPrankFlowEvent
            {
                Characters = allChars,
                AnimationDuration = animationDuration
            });
        }

        protected override EPrankMaestroStates GetNextState()
        {
            return _prankModel.GetFlowValidator().IsBattleOver ? EPrankMaestroStates.BattleEnd : EPrankMaestroStates.WaitForInput;
        }
    }
}
