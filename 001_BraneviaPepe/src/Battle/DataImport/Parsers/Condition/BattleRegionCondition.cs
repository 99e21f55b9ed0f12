/*
 * Builds a battle-start condition that ties X to one of two teams and to a battle-region check.
 * The team text is turned into an EPrankTeam before the builder is created, so bad input throws
 * before any condition is built.
 */
using System;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Condition.Builder;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Character;
using Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome;
using Branevia.Pepe.Battle.Skills.Parameter;
using Branevia.Pepe.Battle.Skills.Parameter.Model;

namespace Branevia.Pepe.Battle.DataImport.Parsers.Condition
{
	public static class BattleRegionCondition 
	{
		public static ICondition XInYTeamIsFromBattleRegion(
			ETargetType targetType, string teamString)
		{
			// Resolved first; for an unknown team string this throws and the rest of the method
			// does not run.
			var team = GetPrankTeamFromParameter(teamString);
			
			return new ConditionBuilder()
				.AddXConstraint(targetType)
				.AddXConstraint(team)
				.AddXConstraint(new BattleRegionConstraint())
				.AddMomentConstraint(EActivationMoment.BattleStart)
				.Build(targetType);
		}

		/// <summary>
		/// Compares ordinally and ignores case, so "Attacking" maps to Team1 and "DEFENDING" to
		/// Team2. Nothing is trimmed, so " attacking" fails. Null or any other text throws
		/// ArgumentException.
		/// </summary>
		private static EPrankTeam GetPrankTeamFromParameter(string conditionParameter)
		{
			if (string.Equals(conditionParameter, "attacking", StringComparison.OrdinalIgnoreCase))
				return EPrankTeam.Team1;

			if (string.Equals(conditionParameter, "defending", StringComparison.OrdinalIgnoreCase))
				return EPrankTeam.Team2;

			throw new ArgumentException("[NewPrankConditionFactory::GetPrankTeamFromParameter] Invalid parameter: " + conditionParameter);
		}
	}
}
