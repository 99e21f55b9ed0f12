/*
 * Effect handler that shifts the target's action timer by the effect's power and reports the
 * amount ShiftActionTimer returns. The effect is one-shot: Remove throws a PrankGameplayException,
 * and the turn-start and turn-end hooks return no outcomes.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exception;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler {
    public class ChangeTurnMeterEffectHandler : BaseEffectHandler<ChangeTurnMeterEffect> {

        public ChangeTurnMeterEffectHandler(ChangeTurnMeterEffect effect, PrankCharacter effectOwner, PrankModel prankModel)
            : base(effect, effectOwner, prankModel) { }

        public override IEnumerable<IEffectOutcome> Miss(PrankCharacter target) {
            // A miss reports a turn-meter outcome with zero change and leaves the timer alone.
            return new IEffectOutcome[] {
                new MissOutcome(new ChangeTurnMeterOutcome(_effect, _effectOwner, target, 0f))
            };
        }

        public override IEnumerable<IEffectOutcome> Apply(PrankCharacter target) {
            // The outcome stores ShiftActionTimer's return value, not the power; 100f is passed as
            // its second argument.
            var change = target.ShiftActionTimer(_effect.Power, 100f);
            return new IEffectOutcome[] {
                new ChangeTurnMeterOutcome(_effect, _effectOwner, target, change)
            };
        }

        public override IEnumerable<IEffectOutcome> Remove(PrankCharacter target) {
            // Callers must not remove this effect; the call always throws.
            throw new PrankGameplayException(
                "[ChangeTurnMeterEffectHandler::Remove] ChangeTurnMeterEffect cannot be removed!");
        }

        public override IEnumerable<IEffectOutcome> ApplyOnTurnStart(PrankCharacter target) {
            return Enumerable.Empty<IEffectOutcome>();
        }

        public override IEnumerable<IEffectOutcome> ApplyOnTurnEnd(PrankCharacter target) {
            return Enumerable.Empty<IEffectOutcome>();
        }
    }
}
