/*
 * Effect handler for status effects that hands every call except Miss to an applicator picked by
 * the effect's status type. Apply, Remove and the turn hooks pass the model, effect, owner and
 * target straight through, and the turn hooks also pass the owner's stats snapshot taken when this
 * handler was created.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler.StatusEffectApplication;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler {
    public class ApplyStatusEffectHandler : BaseEffectHandler<ApplyStatusEffect> {
        private readonly IStatusEffectApplicator _applicator;

        public ApplyStatusEffectHandler(ApplyStatusEffect effect, PrankCharacter effectOwner, PrankModel prankModel)
            : base(effect, effectOwner, prankModel) {

            // Chosen once here, so a handler keeps the same applicator for its whole lifetime.
            _applicator = StatusEffectApplicatorFactory.GetApplicator(_effect.StatusEffectType);
        }

        /// <summary>
        /// Misses skip the applicator and report an apply-status outcome wrapped in MissOutcome,
        /// with zero as its final argument.
        /// </summary>
        public override IEnumerable<IEffectOutcome> Miss(PrankCharacter target) {
            return new IEffectOutcome[] {
                new MissOutcome(new ApplyStatusOutcome(_effect, _effectOwner, target, _effect.StatusEffectType, 0))
            };
        }

        public override IEnumerable<IEffectOutcome> Apply(PrankCharacter target) {
            return _applicator.Apply(_prankModel, _effect, _effectOwner, target);
        }

        public override IEnumerable<IEffectOutcome> Remove(PrankCharacter target) {
            return _applicator.Remove(_prankModel, _effect, _effectOwner, target);
        }

        public override IEnumerable<IEffectOutcome> ApplyOnTurnStart(PrankCharacter target) {
            return _applicator.ApplyOnTurnStart(_prankModel, _effect, _effectOwner, target, _statsSnapshot);
        }

        public override IEnumerable<IEffectOutcome> ApplyOnTurnEnd(PrankCharacter target) {
            return _applicator.ApplyOnTurnEnd(_prankModel, _effect, _effectOwner, target, _statsSnapshot);
        }
    }
}
