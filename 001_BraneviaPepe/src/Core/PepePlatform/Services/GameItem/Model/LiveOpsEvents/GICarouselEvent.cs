/*
 * Live-ops event for a carousel banner that adds a background, title and description localization
 * keys and a deep link to the base event data. The base receives the record's merchandising,
 * priority, duration, id and name, and the extra values are read once in the constructor.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Base;

using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents
{
    public class GICarouselEvent : GILiveOpsEvent
    {
        public string DeepLink { get; private set; }
        public string DescriptionLocKey { get; private set; }
        public string TitleLocKey { get; private set; }
        public string Background { get; private set; }

        public GICarouselEvent(TCarouselBannerLiveOpsEvent obj) : base(obj.Merchandising, obj.Priority, obj.Duration, obj.Id, obj.Name)
        {
            Background = obj.Background;
            TitleLocKey = obj.TitleLocKey;
            DescriptionLocKey = obj.DescriptionLocKey;
            DeepLink = obj.DeepLink;
        }
    }
}
