/*
 * Reads a list of effect outcomes and may reassign the X and Z character sequences, which are
 * passed by ref so the caller sees any replacement.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint
{
	public interface IOutcomeConstraint
	{
		void Constrain(
			IList<IEffectOutcome> outcomes,
			ref IEnumerable<PrankCharacter> xCharacters,
			ref IEnumerable<PrankCharacter> zCharacters);
	}
}
