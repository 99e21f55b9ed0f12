/*
 * A condition evaluated for a character at an activation moment against a list of effect outcomes,
 * plus flags for overwriting conditional targets and for target cardinality.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition
{
	public interface ICondition
	{
		ConditionEvaluation Evaluate(PrankCharacter self, PrankModel model, EActivationMoment activation, IList<IEffectOutcome> outcomes);

		bool OverwriteConditionalTargets { get; }
		ETargetCardinality TargetCardinality { get; }
	}
}
