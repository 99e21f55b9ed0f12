/*
 * Pairs one condition with a list of effects; skills hold these in ISkill.Triggers.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Trigger
{
	public interface ITrigger
	{
		IList<IEffect> Effects { get; }
		ICondition Condition { get; }

	}
}
