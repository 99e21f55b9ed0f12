/*
 * Chooses the first recovery statement whose requirements all pass and exposes its target. A null
 * statement list marks a regular step that may always start and receives a default target.
 */
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery
{
	[Serializable]
	public class StepRecoveryData
	{
		public List<StepRecoveryStatement> RecoveryStatements;

		private StepRecoveryStatement GetValidStatement()
		{
			for (int i = 0; i < RecoveryStatements.Count; i++)
			{
				StepRecoveryStatement statement = RecoveryStatements[i];

				bool allRequirementsAreValid = true;
				// Every requirement of a statement is evaluated. A statement with an empty
				// requirement list passes.
				foreach (var requirement in statement.Requirements)
				{
					if (!requirement.IsSatisfied())
					{
						allRequirementsAreValid = false;
					}
				}

				if (allRequirementsAreValid)
				{
					return statement;
				}
			}

			return null;
		}

		public bool CanStart()
		{
			if (RecoveryStatements == null)
			{
				return true; //this step is a regular step and should start
			}

			return GetValidStatement() != null;
		}

		public StepRecoveryTarget GetValidConfiguration()
		{
			if (RecoveryStatements == null)
			{
				return new StepRecoveryTarget();
			}
			
			StepRecoveryStatement recoveryStatement = GetValidStatement();
			// When no statement matches, the result is a default target with Config 0 and a null
			// DeepLink.
			return recoveryStatement == null ? new StepRecoveryTarget() : recoveryStatement.Target;
		}
	}
}
