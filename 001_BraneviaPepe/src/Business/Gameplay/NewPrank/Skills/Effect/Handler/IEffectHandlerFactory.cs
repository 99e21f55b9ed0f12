/*
 * Produces a BaseEffectHandler for one effect, given the character that owns the effect and the
 * prank model.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler
{
	public interface IEffectHandlerFactory
	{
		BaseEffectHandler GetEffectHandler(IEffect effect, PrankCharacter effectOwner, PrankModel prankModel);
	}
}
