/*
 * Maps each effect's runtime type to the handler that resolves it. Handlers are built once in the
 * constructor and shared by every lookup. Types missing from the map get a logged message and an
 * EmptyEffectHandler, so the lookup itself never fails for an unmapped type.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;
namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
	public class DefaultEffectHandlerFactory : IEffectHandlerFactory
	{
		/// <summary>
		/// The map is keyed by exact runtime type, filled once and only read afterwards.
		/// </summary>
		private readonly Dictionary<Type, IEffectHandler> _handlerMap;

		public DefaultEffectHandlerFactory()
		{
			// Each entry pairs an effect model type with one handler instance, and that instance
			// is reused for every effect of that type.
			_handlerMap = new Dictionary<Type, IEffectHandler>
			              {
				              { typeof(ApplyStatusEffect), new ApplyStatusEffectHandler() },
				              { typeof(ChangeStatEffect), new ChangeStatEffectHandler() },
				              { typeof(ChangeTurnMeterEffect), new ChangeTurnMeterEffectHandler() },
				              { typeof(ConvertStatusEffect), new ConvertStatusEffectHandler() },
				              { typeof(DamageEffect), new DamageEffectHandler() },
				              { typeof(DamagePercentEffect), new DamagePercentEffectHandler() },
				              { typeof(DecreaseCooldownEffect), new DecreaseCooldownEffectHandler() },
				              { typeof(GrantBossBuffEffect), new GrantBossBuffEffectHandler() },
				              { typeof(GrantResistanceEffect), new GrantResistanceEffectHandler() },
				              { typeof(GrantSkillEffect), new GrantSkillEffectHandler() },
				              { typeof(GrantSpecialBuffEffect), new GrantSpecialBuffEffectHandler() },
				              { typeof(GrantTagEffect), new GrantTagEffectHandler() },
				              { typeof(HealEffect), new HealEffectHandler() },
				              { typeof(RemoveBossBuffEffect), new RemoveBossBuffEffectHandler() },
				              { typeof(RemoveSkillEffect), new RemoveSkillEffectHandler() },
				              { typeof(RemoveSpecialBuffEffect), new RemoveSpecialBuffEffectHandler() },
				              { typeof(RemoveStatusEffect), new RemoveStatusEffectHandler() },
				              { typeof(RemoveTagEffect), new RemoveTagEffectHandler() },
				              { typeof(StealStatusEffect), new StealStatusEffectHandler() },
				              { typeof(UseSkillEffect), new UseSkillEffectHandler() },
			              };
		}

		public IEffectHandler GetEffectHandler(BaseEffect effect)
		{
			// The lookup uses GetType, so a subclass of a mapped effect type finds no entry.
			if (_handlerMap.TryGetValue(effect.GetType(), out IEffectHandler effectHandler))
				return effectHandler;
			
			Console.WriteLine("[EffectHandlerFactory::GetEffectHandler]Effect type handler for \"{0}\" is not yet implemented.", effect.GetType());
			// A new no-op handler is created on each miss, so an unmapped effect resolves to
			// nothing.
			return new EmptyEffectHandler();
		}
	}
}
