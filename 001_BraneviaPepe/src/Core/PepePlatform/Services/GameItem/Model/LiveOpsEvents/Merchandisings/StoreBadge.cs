/*
 * Merchandising subclass with no state or behavior of its own; ToMerchandising builds it for the
 * exact type string "StoreBadge".
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings.Base;
using Pepe.Client.Services.Transport.Data.Game.Item.Liveops.Event.Merchandising;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings
{
	public class StoreBadge : Merchandising
	{
		public StoreBadge(TMerchandisingElement tMerchandisingElement) : base(tMerchandisingElement)
		{
		}
	}
}
