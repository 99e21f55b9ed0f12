/*
 * Grants tags to each hit target and, for timed durations, registers matching active effects so
 * the tags can run out. Hit stacks the grant Count times and emits one ReceiveTagOutcome per
 * stack. It then stops for Permanent or Instant durations; otherwise it adds Count active effects
 * that all share one random tick count.
 */
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public class GrantTagEffectHandler : PerTargetEffectHandler<GrantTagEffect>, IActiveEffectHandler<ActiveEffect<GrantTagEffect>>
    {
        public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<GrantTagEffect> payload)
        {
            GrantTagEffect effect = payload.Effect;
            PrankCharacter perpetrator = payload.Perpetrator;
            PrankCharacter target = payload.Target;
    
            for (int i = 0; i < effect.Count; i++)
            {
                target.Tags.AddTag(effect.AppliedTags);
                triggerContext.NewOutcomes.Add(new ReceiveTagOutcome(effect, perpetrator, target));
            }

            if (effect.Duration.TickEvent == EDurationTickEvent.Permanent || effect.Duration.TickEvent == EDurationTickEvent.Instant)
            {
                return;
            }
    
            IPrankIntervalValidator intervalValidator = triggerContext.PrankModel.IntervalValidator;
            // Drawn once per hit, so every stack from this hit expires together; e.g. Count 3 adds
            // three tag stacks and three active effects with the same remainingTicks, while Count
            // 0 adds neither.
            int remainingTicks = intervalValidator.GetRandomValueInInterval(payload.Effect.Duration.Ticks);

            for (int i = 0; i < effect.Count; i++)
            {
                ActiveEffect<GrantTagEffect> activeEffect = new ActiveEffect<GrantTagEffect>(this, triggerContext, payload.Effect, 
                    remainingTicks, payload.Perpetrator, payload.Target);
    
                target.ActiveEffects.Add(triggerContext, activeEffect);
            }
        }
    
        /// <summary>
        /// Applying and removing need no extra work here, because Hit has already added the tags.
        /// </summary>
        public void OnApply(PrankContext context, ActiveEffect<GrantTagEffect> activeEffect) {}
    
        public void OnRemove(PrankContext context, ActiveEffect<GrantTagEffect> activeEffect) {}
    }
}
