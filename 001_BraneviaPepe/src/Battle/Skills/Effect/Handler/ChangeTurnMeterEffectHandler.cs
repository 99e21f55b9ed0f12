/*
 * Shifts a target's action timer by the effect's power unless the target resists. It records
 * either a resist outcome or the old and new timer values.
 */
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public class ChangeTurnMeterEffectHandler : PerTargetEffectHandler<ChangeTurnMeterEffect>
    {
        public ChangeTurnMeterEffectHandler()
            : base()
        {
        }

        public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<ChangeTurnMeterEffect> payload)
        {
            ChangeTurnMeterEffect effect = payload.Effect;
            PrankCharacter perpetrator = payload.Perpetrator;
            PrankCharacter target = payload.Target;

            // Positive power checks the ActionTimerUp resistance, while zero or negative checks
            // ActionTimerDown, so a zero-power effect is still tested as a decrease.
            EPrankEffectResist resistToCheck = effect.Power > 0 ? EPrankEffectResist.ActionTimerUp : EPrankEffectResist.ActionTimerDown;

            IPrankResistanceValidator resistanceValidator = triggerContext.PrankModel.ResistanceValidator;

            if (resistanceValidator.HasResisted(target, resistToCheck))
            {
                ResistPrankEffectOutcome effectOutcome = new ResistPrankEffectOutcome(resistToCheck, effect, perpetrator, target);
                triggerContext.NewOutcomes.Add(effectOutcome);
            }
            else
            {
                float oldTimerValue = payload.Target.ActionTimer;
                // The new value is the old value plus whatever ShiftActionTimer returns, not plus
                // Power; for example, an old value of 90 and a return of 10 give 100.
                float newTimerDelta = payload.Target.ShiftActionTimer(effect.Power, 100f);
                float newTimerValue = oldTimerValue + newTimerDelta;

                ChangeTurnMeterOutcome effectOutcome = new ChangeTurnMeterOutcome(effect, perpetrator, target, oldTimerValue, newTimerValue);
                triggerContext.NewOutcomes.Add(effectOutcome);
            }
        }
    }
}
