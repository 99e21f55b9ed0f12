/*
 * Base for status effect handlers. Subclasses must implement OnApply, which also receives the
 * event that applied the effect, and OnRemove; OnTurnStart and OnTurnEnd do nothing by default.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler.StatusEffect
{
    public abstract class ActiveStatusEffectHandler : IActiveStatusEffectHandler<ActiveStatusEffect>
    {
        public abstract void OnApply(PrankContext context, ActiveStatusEffect activeEffect,
            EActiveEffectEvent sourceEvent);

        public abstract void OnRemove(PrankContext context, ActiveStatusEffect activeEffect);
        
        /// <summary>
        /// Override only for effects that act every turn.
        /// </summary>
        public virtual void OnTurnStart(PrankContext context, ActiveStatusEffect activeEffect) {}

        public virtual void OnTurnEnd(PrankContext context, ActiveStatusEffect activeEffect) {} 
    }
}
