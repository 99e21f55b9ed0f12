/*
 * Lifecycle callbacks for an active status effect: apply, which also receives the
 * EActiveEffectEvent that led to it, then remove, turn start and turn end. The type parameter is
 * contravariant, so a handler for a base type can serve derived ones.
 */
using Branevia.Pepe.Battle.Model.ActiveEffects;
using Branevia.Pepe.Battle.Skills.Effect.Model;


namespace Branevia.Pepe.Battle.Skills.Effect.Handler.StatusEffect
{
    public interface IActiveStatusEffectHandler<in TActiveStatusEffect>
    {
        void OnApply(PrankContext context, TActiveStatusEffect activeEffect, EActiveEffectEvent sourceEvent);

        void OnRemove(PrankContext context, TActiveStatusEffect activeEffect);

        void OnTurnStart(PrankContext context, TActiveStatusEffect activeEffect);

        void OnTurnEnd(PrankContext context, TActiveStatusEffect activeEffect);
    }
}
