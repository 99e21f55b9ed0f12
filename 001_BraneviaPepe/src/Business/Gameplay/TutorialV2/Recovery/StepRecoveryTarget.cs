/*
 * Config value and deep link returned by StepRecoveryData for a matched statement.
 */
using System;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery
{
	[Serializable]
	public class StepRecoveryTarget
	{
		public int Config;
		public string DeepLink;
	}
}
