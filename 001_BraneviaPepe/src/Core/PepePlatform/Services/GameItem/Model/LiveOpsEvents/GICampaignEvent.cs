/*
 * Live-ops event for a campaign that adds the campaign id and a banner background to the base
 * event data, passing the record's merchandising, priority, duration, id and name to the base
 * constructor.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Base;

using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents
{
    public class GICampaignEvent : GILiveOpsEvent
    {
        public string CampaignId { get; private set; }
        public string BannerBackground { get; private set; }

        public GICampaignEvent(TCampaignLiveOpsEvent obj) : base(
            obj.Merchandising, obj.Priority, obj.Duration, obj.Id, obj.Name)
        {
            CampaignId = obj.CampaignId;
            BannerBackground = obj.BannerBackground;
        }
    }
}
