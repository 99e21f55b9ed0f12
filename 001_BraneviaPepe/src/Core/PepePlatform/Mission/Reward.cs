/*
 * Serializable pair of a reward reference and its long Duration.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.PepePlatform.Mission
{
	[System.Serializable]
	public class Reward
	{
		public GIReward RewardReference;
		public long Duration;
	}
}
