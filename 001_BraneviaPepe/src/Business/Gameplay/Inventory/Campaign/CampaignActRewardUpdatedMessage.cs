namespace Branevia.Pepe.Business.Gameplay.Inventory.Campaign
{
    /// <summary>
    /// Raised when the rewards of a campaign act have arrived from the server.
    /// </summary>
    public class CampaignActRewardUpdatedMessage
    {
    }
}
