/*
 * Effect handler that changes one stat of the target by a flat modifier equal to the effect's
 * power, and tags the target with buff tags chosen from that stat and power. Apply and Remove
 * mirror each other, adding or removing the same modifier and tags, and each reports the stat's
 * value before and after; Miss changes nothing and reports zero change.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler {
    public class ChangeStatFlatEffectHandler : BaseEffectHandler<ChangeStatFlatEffect> {

        public ChangeStatFlatEffectHandler(ChangeStatFlatEffect effect, PrankCharacter effectOwner, PrankModel prankModel)
            : base(effect, effectOwner, prankModel) { }

        public override IEnumerable<IEffectOutcome> Miss(PrankCharacter target) {
            // The old and new values are both the current value, since nothing changed.
            var targetStat = target.GetStat(_effect.Stat);
            return new IEffectOutcome[] {
                new MissOutcome(new ChangeStatFlatOutcome(_effect, _effectOwner, target, _effect.Stat, 0f,
                    targetStat.CurrentValue, targetStat.CurrentValue))
            };
        }

        public override IEnumerable<IEffectOutcome> Apply(PrankCharacter target) {
            var targetStat = target.GetStat(_effect.Stat);
            // Read before the modifier is added, so the outcome carries the value before and
            // after.
            var oldStat = targetStat.CurrentValue;
            targetStat.AddModifier(_effect.Power);
            var tags = TagManager.GetBuffTags(_effect.Stat, _effect.Power);
            target.Tags.AddTag(tags);

            return new IEffectOutcome[] {
                new ChangeStatFlatOutcome(_effect, _effectOwner, target, _effect.Stat, _baseEffect.Power, oldStat,
                    targetStat.CurrentValue)
            };
        }

        public override IEnumerable<IEffectOutcome> Remove(PrankCharacter target) {
            var targetStat = target.GetStat(_effect.Stat);
            var oldStat = targetStat.CurrentValue;
            // Passes the same power and the same tag lookup that Apply used, and wraps the report
            // in EffectEndedOutcome.
            targetStat.RemoveModifier(_effect.Power);
            var tags = TagManager.GetBuffTags(_effect.Stat, _effect.Power);
            target.Tags.RemoveTag(tags);

            return new IEffectOutcome[] {
                new EffectEndedOutcome(new ChangeStatFlatOutcome(_effect, _effectOwner, target, _effect.Stat, _baseEffect.Power, oldStat,
                    targetStat.CurrentValue))
            };
        }
    }
}
