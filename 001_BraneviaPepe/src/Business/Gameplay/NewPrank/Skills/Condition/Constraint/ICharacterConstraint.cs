/*
 * Maps one character sequence to another, given the acting character and the prank model.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint
{
	public interface ICharacterConstraint
	{
		IEnumerable<PrankCharacter> Constrain(PrankCharacter self, PrankModel model, IEnumerable<PrankCharacter> characters);
	}
}
