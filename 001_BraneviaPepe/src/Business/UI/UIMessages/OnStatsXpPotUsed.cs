/*
 * Value-type message carrying a GIPotion as its XP item.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.UI.UIMessages
{
    public struct OnStatsXpPotUsed
    {

        public GIPotion XpItem { get; set; }

    }
}
