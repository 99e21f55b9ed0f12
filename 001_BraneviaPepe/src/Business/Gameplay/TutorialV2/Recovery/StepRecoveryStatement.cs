/*
 * Pairs a list of requirements with the target that is chosen when all of them pass.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery.Requirements;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery
{
	[Serializable]
	public class StepRecoveryStatement
	{
		public List<StepRequirement> Requirements;
		public StepRecoveryTarget	 Target;
	}
}
