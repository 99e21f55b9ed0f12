/*
 * Base for timed effects placed on a character. It records where the effect came from, who applied
 * it, who carries it and how many ticks remain, while subclasses react to events through
 * HandleEvent. HandleTick counts down only on the effect's own tick event. On expiry or a Toggle
 * it detaches the effect, removes its tags and reports an expire outcome.
 */
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag;
using Branevia.Pepe.Battle.Skills.Trigger;

namespace Branevia.Pepe.Battle.Model.ActiveEffects
{
    public abstract class ActiveEffect : IActiveEffect
    {
        public ISkill OriginatingSkill { get; private set; }
        public ITrigger OriginatingTrigger { get; private set; }
        public BaseTimedEffect Effect { get; private set; }
        public PrankCharacter Perpetrator { get; private set; }
        public PrankCharacter Target { get; private set; }
        public int RemainingTicks { get; private set; }

        protected ActiveEffect(PrankTriggerContext triggerContext, BaseTimedEffect effect,
            int remainingTicks, PrankCharacter perpetrator, PrankCharacter target)
        {
            Effect = effect;
            Perpetrator = perpetrator;
            Target = target;
            RemainingTicks = remainingTicks;
            OriginatingSkill = triggerContext.Skill;
            OriginatingTrigger = triggerContext.Trigger;
            // Extend in case the character is already attacking 
            var durationTickEvent = effect.Duration.TickEvent;
            var currentCharacter = triggerContext.PrankModel.TurnOwner;
            // A Skill-ticked effect that lands on the current turn owner gets one extra tick, so a
            // request for 2 ticks stores 3.
            if (durationTickEvent == EDurationTickEvent.Skill && ReferenceEquals(target, currentCharacter))
            {
                RemainingTicks++;
            }
        }

        public abstract void HandleEvent(PrankContext context, EActiveEffectEvent effectEvent);
        
        public void HandleTick(PrankContext context, EDurationTickEvent tickEvent)
        {
            if (Effect.Duration.TickEvent == tickEvent)
            {
                RemainingTicks--;
            }

            // A Toggle removes the effect whatever its count, and any tick event removes an effect
            // whose count is already zero or below.
            if (RemainingTicks <= 0 || tickEvent == EDurationTickEvent.Toggle)
            {
                Target.ActiveEffects.Remove(context, this);
                
                // Without applied tags the effect is only removed; no tags are cleared and no
                // expire outcome is reported.
                if (Effect.AppliedTags.Length <= 0)
                {
                    return;
                }
                Target.Tags.RemoveTag(Effect.AppliedTags);
                context.NewOutcomes.Add(new ExpireTagOutcome(Effect, Target, Target));
            }
        }
    }
}
