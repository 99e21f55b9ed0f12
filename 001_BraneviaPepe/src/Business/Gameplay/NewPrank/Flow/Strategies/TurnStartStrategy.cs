/*
 * Starts the next turn: the first ready character becomes turn owner and its turn start effects
 * are resolved. If it may still attack, it is announced as attacker and turn start passives run. A
 * character that cannot attack moves on to TurnEnd instead.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events;
using Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Validator;
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Strategies
{
    public class TurnStartStrategy : BaseStateStrategy
    {
        private readonly IEffectManager _effectManager;
        /// <summary>
        /// The list is static, so all instances share it, and each constructor call replaces it
        /// with a new empty list. It is cleared at the start of every handled state.
        /// </summary>
        private static List<IEffectOutcome> _turnStartEffectsOutcomes;

        public TurnStartStrategy(PrankModel prankModel, IEffectManager effectManager) : base(prankModel, EPrankMaestroStates.TurnStart)
        {
            _effectManager = effectManager;
            _turnStartEffectsOutcomes = new List<IEffectOutcome>();
        }
        
        protected override void InternalHandleState()
        {
            _prankModel.TurnOwner = _prankModel.GetFirstReadyCharacter();
            _prankModel.TurnOwner.OnTurnStart();

            _turnStartEffectsOutcomes.Clear();
            _turnStartEffectsOutcomes.AddRange(_effectManager.NotifyTurnStarted(_prankModel.TurnOwner));

            // Some effects might knockout characters, so we try to extract those first to propagate
            // them separately.
            for (var i = 0; i < _turnStartEffectsOutcomes.Count; ++i)
            {
                var knockoutOutcome = _turnStartEffectsOutcomes[i] as KnockoutOutcome;
                if (knockoutOutcome != null)
                {
                    // Knockouts are removed from the list and sent as their own KO events, ahead
                    // of the flush event. Decrementing i keeps the next item in reach: for [A, KO,
                    // B], KO at index 1 is removed, i drops to 0, then returns to 1, now pointing
                    // at B.
                    _turnStartEffectsOutcomes.RemoveAt(i--);
                    AddFlowEvent(new KOPrankFlowEvent { Targets = new[] { knockoutOutcome.Target } });
                }
            }

            if (_turnStartEffectsOutcomes.Count > 0)
            {
                // A copy is sent because the shared list is cleared on the next turn.
                AddFlowEvent(new FlushTurnOutcomesPrankFlowEvent { EffectOutcomesToFlush = _turnStartEffectsOutcomes.ToArray() });
            }
            
            var actionValidator = _prankModel.GetActionValidator();
            // This check comes after the start effects ran, so those effects can make the owner
            // invalid. GetNextState repeats the check and then sends the owner to TurnEnd.
            if (actionValidator.IsValidAttacker(_prankModel.TurnOwner))
            {
                AddFlowEvent(new PingActionTimerPrankFlowEvent { Character = _prankModel.TurnOwner });
                AddFlowEvent(new AttackerSelectedPrankFlowEvent { Attacker = _prankModel.TurnOwner });

                PassiveManager.QueuePassiveSkills(EActivationMoment.TurnStart, _emptyOutcomeList, null);

                var passiveEvents = PassiveManager.RunPassives();
                AddFlowEvent(passiveEvents);
            }
        }

        protected override EPrankMaestroStates GetNextState()
        {
            var actionValidator = _prankModel.GetActionValidator();
            return actionValidator.IsValidAttacker(_prankModel.TurnOwner) ?
                    EPrankMaestroStates.WaitForInput :
                    EPrankMaestroStates.TurnEnd;
        }
    }
}
