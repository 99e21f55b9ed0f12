/*
 * Ends the turn owner's turn: notifies the character and the effect manager, flushes any resulting
 * effect outcomes, refreshes the owner's action timer at once, and runs turn end passives.
 */
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Strategies
{
    public class TurnEndStrategy : BaseStateStrategy
    {
        private readonly IEffectManager _effectManager;

        public TurnEndStrategy(PrankModel prankModel, IEffectManager effectManager) : base(prankModel, EPrankMaestroStates.TurnEnd)
        {
            _effectManager = effectManager;
        }

        protected override void InternalHandleState()
        {
            _prankModel.TurnOwner.OnTurnEnd();

            // ToArray materializes the outcomes so they can be counted and stored in the event.
            // When there are none, no flush event is sent.
            var effectOutcomes = _effectManager.NotifyTurnEnded(_prankModel.TurnOwner).ToArray();
            if (effectOutcomes.Length > 0)
            {
                AddFlowEvent(new FlushTurnOutcomesPrankFlowEvent { EffectOutcomesToFlush = effectOutcomes });
            }

            // Only the turn owner is updated, with zero duration, so its bar changes without
            // animation.
            AddFlowEvent(new UpdateActionTimerPrankFlowEvent
            {
                Characters = new[] { _prankModel.TurnOwner },
                AnimationDuration = 0f
            });

            PassiveManager.QueuePassiveSkills(EActivationMoment.TurnEnd, _emptyOutcomeList, null);

            var passiveEvents = PassiveManager.RunPassives();
            AddFlowEvent(passiveEvents);
        }

        protected override EPrankMaestroStates GetNextState()
        {
            if (_prankModel.GetFlowValidator().IsBattleOver)
            {
                return EPrankMaestroStates.BattleEnd;
            }
            else
            {
                // If nobody is ready, timers must advance again in Tick. Otherwise the ready
                // character goes straight to WaitForInput.
                return _prankModel.GetFirstReadyCharacter() == null ? EPrankMaestroStates.Tick : EPrankMaestroStates.WaitForInput;
            }
        }
    }
}
