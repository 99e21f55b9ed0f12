/*
 * Builds the campaign badge tree: one CampaignNotificationBadgeNode per campaign from
 * BattleModeFacade, each given the same saved badge state set.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.NotificationBadge.Campaign
{
    public class AllCampaignsNotificationBadgeNode: NotificationBadgeNode
    {
        public AllCampaignsNotificationBadgeNode(HashSet<string> savedBadgeState)
            :base(null)
        {
            // Campaigns are read once, and the whole subtree below is built here in the
            // constructor.
            var campaigns = ServiceFactory.Instance.Resolve<BattleModeFacade>().Campaigns;

            for (var i = 0; i < campaigns.Count; i++)
            {
                AddChild(new CampaignNotificationBadgeNode(campaigns[i], savedBadgeState));
            }
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        { }
    }
}
