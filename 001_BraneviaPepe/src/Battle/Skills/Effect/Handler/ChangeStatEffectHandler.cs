/*
 * Applies a temporary stat change to one target. Hit rolls a duration, attaches an active effect
 * with this handler as its callbacks, adds the effect's tags and records a tag outcome. The bonus
 * itself goes on in OnApply and comes off in OnRemove, which passes the negated amount through the
 * same method. Health changes are reported with the old current value and percent plus old and new
 * base values; other stats are reported with old and new current values.
 */
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Model.Stat;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;
using Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public class ChangeStatEffectHandler : PerTargetEffectHandler<ChangeStatEffect>, IActiveEffectHandler<ActiveEffect<ChangeStatEffect>>
    {
        public ChangeStatEffectHandler()
            : base()
        {
        }

        public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<ChangeStatEffect> payload)
        {
            ChangeStatEffect effect = payload.Effect;
            PrankCharacter perpetrator = payload.Perpetrator;
            PrankCharacter target = payload.Target;

            IPrankIntervalValidator intervalValidator = triggerContext.PrankModel.IntervalValidator;
            // The duration is rolled once here and stays fixed for the active effect's life.
            int durationTicks = intervalValidator.GetRandomValueInInterval(effect.Duration.Ticks);

            ActiveEffect<ChangeStatEffect> activeEffect = new ActiveEffect<ChangeStatEffect>(this, triggerContext, effect, durationTicks, perpetrator, target);
            target.ActiveEffects.Add(triggerContext, activeEffect);
            // Tags and the ReceiveTagOutcome are added here in Hit, while OnApply records the stat
            // outcome separately.
            target.Tags.AddTag(effect.AppliedTags);

            triggerContext.NewOutcomes.Add(new ReceiveTagOutcome(effect, perpetrator, target));
        }

        #region IActiveEffectHandler implementation

        public void OnApply(PrankContext context, ActiveEffect<ChangeStatEffect> activeEffect)
        {
            ChangeStatEffect effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;

            // The stat and its bonus interface are both looked up by the same stat id. The bonus
            // is applied through IApplyStatBonus and the result is read back from the IStat.
            IStat targetStat = target.GetStat(effect.Stat);
            IApplyStatBonus targetStatBonus = target.GetApplyStatBonus(effect.Stat);

            // Health is handled apart so the outcome can carry the old current value and percent
            // as well as the old and new base values. The new current value is not read here.
            if (targetStat is HealthStat)
            {
                HealthStat healthStat = (HealthStat)targetStat;
                int oldBaseValue = healthStat.BaseValue;
                int oldCurrentValue = healthStat.CurrentValue;
                float oldCurrentPercent = healthStat.CurrentPercent;

                // Example: Flat with amount 50 calls AddFlatBonus(50), and the base value read
                // before and after records the change.
                ApplyStatBonus(targetStatBonus, effect.Amount, effect.Method);

                int newBaseValue = healthStat.BaseValue;

                ChangeHealthStatOutcome effectOutcome = new ChangeHealthStatOutcome(oldCurrentValue, oldCurrentPercent, effect, 
                    perpetrator, target, oldBaseValue, newBaseValue);

                context.NewOutcomes.Add(effectOutcome);
            }
            else
            {
                // Old and new values are read around the bonus call, so the outcome holds the stat
                // as it actually changed, whatever the method.
                float oldValue = targetStat.CurrentValue;
                ApplyStatBonus(targetStatBonus, effect.Amount, effect.Method);
                float newValue = targetStat.CurrentValue;

                ChangeStatOutcome effectOutcome = new ChangeStatOutcome(effect, perpetrator, target, oldValue, newValue);

                context.NewOutcomes.Add(effectOutcome);
            }
        }

        public void OnRemove(PrankContext context, ActiveEffect<ChangeStatEffect> activeEffect)
        {
            ChangeStatEffect effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;

            IStat targetStat = target.GetStat(effect.Stat);
            IApplyStatBonus targetStatBonus = target.GetApplyStatBonus(effect.Stat);

            if (targetStat is HealthStat)
            {
                HealthStat healthStat = (HealthStat)targetStat;
                int oldBaseValue = healthStat.BaseValue;
                int oldCurrentValue = healthStat.CurrentValue;
                float oldCurrentPercent = healthStat.CurrentPercent;

                // Removal passes the negated amount to the same method; for example, 0.2 added on
                // apply becomes -0.2 here.
                ApplyStatBonus(targetStatBonus, -effect.Amount, effect.Method);

                int newBaseValue = healthStat.BaseValue;

                ChangeHealthStatOutcome effectOutcome = new ChangeHealthStatOutcome(oldCurrentValue, oldCurrentPercent, effect, 
                    perpetrator, target, oldBaseValue, newBaseValue);

                context.NewOutcomes.Add(effectOutcome);
            }
            else
            {
                float oldValue = targetStat.CurrentValue;
                ApplyStatBonus(targetStatBonus, -effect.Amount, effect.Method);
                float newValue = targetStat.CurrentValue;

                ChangeStatOutcome effectOutcome = new ChangeStatOutcome(effect, perpetrator, target, oldValue, newValue);

                context.NewOutcomes.Add(effectOutcome);
            }
        }

        #endregion

        /// <summary>
        /// Routes the amount to the bonus kind named by the method. A method value with no case
        /// changes nothing.
        /// </summary>
        private static void ApplyStatBonus(IApplyStatBonus targetStatBonus, float amount, EChangeStatMethod changeStatMethod)
        {
            switch (changeStatMethod)
            {
                case EChangeStatMethod.Flat:
                    targetStatBonus.AddFlatBonus(amount);
                    break;

                case EChangeStatMethod.BaseMultiplier:
                    targetStatBonus.AddBaseMultiplierBonus(amount);
                    break;

                case EChangeStatMethod.TotalMultiplier:
                    targetStatBonus.AddTotalMultiplierBonus(amount);
                    break;
            }
        }
    }
}
