/*
 * Read-only snapshot of one campaign stage defender: character id, evolution, quality and level,
 * copied from its transport object. It has no base class and no Copy.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	public class GICampaignDefender
	{
		public readonly string CharacterId;
		public readonly int Evolution;
		public readonly int Quality;
		public readonly int Level;

		public GICampaignDefender(global::Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2.Stage.TStageDefender campaignReference)
		{
			CharacterId = campaignReference.CharacterId;
			Evolution = campaignReference.Evolution;
			Level = campaignReference.Level;
			Quality = campaignReference.Quality;
		}
	}
}
