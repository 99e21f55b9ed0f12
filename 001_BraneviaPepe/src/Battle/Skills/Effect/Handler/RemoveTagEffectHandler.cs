/*
 * Removes the effect's RemovableTags from each hit target Count times and records one
 * RemoveTagOutcome per removal.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public class RemoveTagEffectHandler : PerTargetEffectHandler<RemoveTagEffect>
    {
        public override void Hit(PrankTriggerContext triggerContext, EffectHandlerPayload<RemoveTagEffect> payload)
        {
            RemoveTagEffect effect = payload.Effect;
            PrankCharacter perpetrator = payload.Perpetrator;
            PrankCharacter target = payload.Target;

            // Count 0 or less removes and records nothing; Count 2 makes two removals and two
            // outcomes, and this loop does not check whether the tags are still present.
            for (int i = 0; i < effect.Count; i++)
            {
                target.Tags.RemoveTag(effect.RemovableTags);
                triggerContext.NewOutcomes.Add(new RemoveTagOutcome(effect.RemovableTags, effect, perpetrator, target));
            }
        }
    }
}
