/*
 * Handles status effects whose in-handler work is only reporting. On apply it queues an add
 * outcome carrying the remaining ticks, and on remove it queues an ended outcome. It changes no
 * stats or tags itself.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler.StatusEffect
{
    public class TagModifierStatusEffectHandler : ActiveStatusEffectHandler
    {
        /// <summary>
        /// Records that the effect was applied, together with the event that triggered it.
        /// </summary>
        public override void OnApply(PrankContext context, ActiveStatusEffect activeEffect, EActiveEffectEvent sourceEvent)
        {
            StatusEffectUnit effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;

            StatusEffectAddOutcome outcome = new StatusEffectAddOutcome(effect, activeEffect.RemainingTicks, perpetrator, target, sourceEvent);
            context.NewOutcomes.Add(outcome);
        }

        /// <summary>
        /// The ended outcome takes no tick count or source event, unlike the add outcome.
        /// </summary>
        public override void OnRemove(PrankContext context, ActiveStatusEffect activeEffect)
        {
            StatusEffectUnit effect = activeEffect.Effect;
            PrankCharacter perpetrator = activeEffect.Perpetrator;
            PrankCharacter target = activeEffect.Target;

            StatusEffectEndedOutcome outcome = new StatusEffectEndedOutcome(effect, perpetrator, target);
            context.NewOutcomes.Add(outcome);
        }
    }
}
