/*
 * Takes turn start, turn end, skill end and target change notifications for a character, and
 * handles single effects from an owner to a target under a stack scope. Each of these calls
 * returns the effect outcomes it produced, while Clear returns nothing.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
	public interface IEffectManager
	{
		void Clear();

		IEnumerable<IEffectOutcome> NotifyTurnStarted(PrankCharacter character);

		IEnumerable<IEffectOutcome> NotifyTurnEnded(PrankCharacter character);

		IEnumerable<IEffectOutcome> NotifySkillEnded(PrankCharacter character);

		IEnumerable<IEffectOutcome> NotifyTargetChanged(PrankCharacter character);

		IEnumerable<IEffectOutcome> HandleEffect(IEffect effect, PrankCharacter owner, PrankCharacter target, EEffectStack stack);
	}
}
