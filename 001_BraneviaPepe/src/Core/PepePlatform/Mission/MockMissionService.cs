/*
 * Offline mission service: Initialize only marks it initialized, start, claim and speed-up do
 * nothing, and the inherited ListActions reports an empty list.
 */
namespace Branevia.Pepe.Core.PepePlatform.Mission
{
	public class MockMissionService : BaseMissionService
	{
		public MockMissionService(ClientServices pParent) : base(pParent) { }

		public override void Initialize()
		{
			Initialized = true;
		}

		public override void AfterInitialize()
		{
		}

		public override void StartAction(PlayerAction pPlayerAction)
		{

		}

		public override void ClaimPlayerActionReward(PlayerAction pPlayerAction, string recipeId)
		{

		}

		public override void SpeedUpPlayerAction(PlayerAction pPlayerAction, string recipeId)
		{

		}
	}
}
