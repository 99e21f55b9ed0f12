/*
 * Picks the first ready character as turn owner, announces it, and runs its start-of-turn hook and
 * the TurnStart passives. It then sends the owner to input, or straight to TurnEnd, depending on
 * whether it still passes the attacker check.
 */
using System.Linq;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Flow.Strategies
{
    public class TurnStartStrategy : BaseStateStrategy
    {
        public TurnStartStrategy(PrankModel prankModel) : base(prankModel, EPrankFlowState.TurnStart)
        {
        }

        protected override void InternalHandleState()
        {
            // Tick and TurnEnd move here only once GetFirstReadyCharacter returns a character, so
            // the owner is set before OnTurnStart uses it.
            _prankModel.TurnOwner = _prankModel.GetFirstReadyCharacter();

            var validator = _prankModel.ActionValidator;

            // Validity is checked here, before turn-start effects run, and again in GetNextState
            // after they run.
            AddFlowEvent(new TurnStartFlowEvent(_prankModel.TurnOwner, validator.IsValidAttacker(_prankModel.TurnOwner)));

            using (PrankStateContext context = new PrankStateContext(_prankModel))
            {
                _prankModel.TurnOwner.OnTurnStart(context);

                if (context.NewOutcomes.Count > 0)
                {

                    var outcomes = new BaseEffectOutcome[context.NewOutcomes.Count];
                    context.NewOutcomes.CopyTo(outcomes);

                    if (System.Array.Exists(outcomes, x => x is KnockoutOutcome))
                    {
                        // The KO event goes out before the flush event and lists every knocked-out
                        // target among the new outcomes.
                        AddFlowEvent(new KOPrankFlowEvent()
                        { Targets = context.NewOutcomes.OfType<KnockoutOutcome>().Select(x => x.Target).ToArray() });
                    }

                    AddFlowEvent(new FlushTurnOutcomesPrankFlowEvent()
                    { EffectOutcomesToFlush = outcomes });
                }

                using (PrankStateContext passiveContext = new PrankStateContext(_prankModel))
                {
                    // TurnStart passives see the hook's outcomes as current ones.
                    passiveContext.CurrentOutcomes.AddRange(context.NewOutcomes);

                    _prankModel.PassiveHandler.RunPassives(passiveContext, EActivationMoment.TurnStart);

                    AddFlowEvent(passiveContext.Events);
                }
            }
        }

        protected override EPrankFlowState GetNextState()
        {
            var validator = _prankModel.ActionValidator;

            // The check is repeated after turn-start effects, so an owner that now fails it skips
            // input and ends its turn.
            return validator.IsValidAttacker(_prankModel.TurnOwner) ? EPrankFlowState.WaitForInput : EPrankFlowState.TurnEnd;
        }
    }
}
