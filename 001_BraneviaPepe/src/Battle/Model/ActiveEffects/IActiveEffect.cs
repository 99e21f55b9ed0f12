/*
 * Describes an active effect that keeps the skill it came from and reacts to lifecycle events and
 * to duration ticks; a second, contravariant handler interface receives the apply and remove calls
 * for a given active effect type.
 */
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect;


namespace Branevia.Pepe.Battle.Model.ActiveEffects
{
    public interface IActiveEffect
    {
        ISkill OriginatingSkill { get; }

        void HandleEvent(PrankContext context, EActiveEffectEvent effectEvent);

        void HandleTick(PrankContext context, EDurationTickEvent tickEvent);
    }

	public interface IActiveEffectHandler<in TActiveEffect>
	{
		void OnApply(PrankContext context, TActiveEffect activeEffect);

		void OnRemove(PrankContext context, TActiveEffect activeEffect);
	}
}
