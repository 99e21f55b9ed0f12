/*
 * Base for effect handlers: each handler binds one effect to the character who owns it and to the
 * prank model, and exposes Apply, Miss and Remove for a target, plus turn-start and turn-end hooks
 * that return no outcomes by default. The generic subclass keeps the same effect object under its
 * concrete type, so derived handlers read its fields without casting.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect {
    public abstract class BaseEffectHandler<T> : BaseEffectHandler where T : IEffect {

        protected T _effect;

        protected BaseEffectHandler(T effect, PrankCharacter effectOwner, PrankModel prankModel) : base(effect, effectOwner, prankModel) {
            _effect = effect;
        }
    }

    public abstract class BaseEffectHandler {
        protected IEffect _baseEffect;
        protected PrankCharacter _effectOwner;
        protected PrankModel _prankModel;
        protected PrankCharacterStats _statsSnapshot;

        protected BaseEffectHandler(IEffect effect, PrankCharacter effectOwner, PrankModel prankModel) {
            _baseEffect = effect;
            _effectOwner = effectOwner;
            _prankModel = prankModel;
            // Taken when the handler is built; the status-effect handler passes this to its
            // turn-start and turn-end ticks instead of the owner's live stats.
            _statsSnapshot = _effectOwner.Stats.Clone();
        }

        public abstract IEnumerable<IEffectOutcome> Miss(PrankCharacter target);

        public abstract IEnumerable<IEffectOutcome> Apply(PrankCharacter target);

        public virtual IEnumerable<IEffectOutcome> ApplyOnTurnStart(PrankCharacter target) {
            return Enumerable.Empty<IEffectOutcome>();
        }

        public virtual IEnumerable<IEffectOutcome> ApplyOnTurnEnd(PrankCharacter target) {
            return Enumerable.Empty<IEffectOutcome>();
        }

        public abstract IEnumerable<IEffectOutcome> Remove(PrankCharacter target);
    }
}
