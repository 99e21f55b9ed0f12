/*
 * Effect handler that changes one stat of the target through a multiplier equal to the effect's
 * power, and tags the target with buff tags derived from that stat and power. It follows the flat
 * stat handler but calls AddMultiplier and RemoveMultiplier instead; Remove wraps its outcome in
 * EffectEndedOutcome, and Miss reports zero change with equal old and new values.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler {
    public class ChangeStatPercentEffectHandler : BaseEffectHandler<ChangeStatPercentEffect> {

        public ChangeStatPercentEffectHandler(ChangeStatPercentEffect effect, PrankCharacter effectOwner, PrankModel prankModel)
            : base(effect, effectOwner, prankModel) { }

        public override IEnumerable<IEffectOutcome> Miss(PrankCharacter target) {
            var targetStat = target.GetStat(_effect.Stat);
            return new IEffectOutcome[] {
                new MissOutcome(new ChangeStatPercentOutcome(_effect, _effectOwner, target, _effect.Stat, 0f,
                    targetStat.CurrentValue, targetStat.CurrentValue))
            };
        }

        public override IEnumerable<IEffectOutcome> Apply(PrankCharacter target) {
            var targetStat = target.GetStat(_effect.Stat);
            // Captured before AddMultiplier, so the outcome shows the change this call caused.
            var oldStat = targetStat.CurrentValue;
            targetStat.AddMultiplier(_effect.Power);
            var tags = TagManager.GetBuffTags(_effect.Stat, _effect.Power);
            target.Tags.AddTag(tags);

            return new IEffectOutcome[] {
                new ChangeStatPercentOutcome(_effect, _effectOwner, target, _effect.Stat, _baseEffect.Power, oldStat,
                    targetStat.CurrentValue)
            };
        }

        public override IEnumerable<IEffectOutcome> Remove(PrankCharacter target) {
            var targetStat = target.GetStat(_effect.Stat);
            var oldStat = targetStat.CurrentValue;
            // Takes away the same power that Apply added, removes the same tags, and reports the
            // value before and after removal.
            targetStat.RemoveMultiplier(_effect.Power);
            var tags = TagManager.GetBuffTags(_effect.Stat, _effect.Power);
            target.Tags.RemoveTag(tags);

            return new IEffectOutcome[] {
                new EffectEndedOutcome(new ChangeStatPercentOutcome(_effect, _effectOwner, target, _effect.Stat, _baseEffect.Power,
                    oldStat, targetStat.CurrentValue))
            };
        }
    }
}
