/*
 * No-op handler returned for unmapped effect types; its Handle method ignores every argument.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
	public class EmptyEffectHandler : IEffectHandler
	{
		public void Handle(PrankTriggerContext triggerContext, PrankCharacter perpetrator, BaseEffect effect)
		{
			// Intentionally left empty
		}
	}
}
