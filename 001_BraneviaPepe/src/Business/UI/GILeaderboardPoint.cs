/*
 * A game item of type LeaderboardPoint, built from a leaderboard id and an image path.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;

namespace Branevia.Pepe.Business.UI
{
    public class GILeaderboardPoint : GIBaseItem
    {
        /// <summary>
        /// The id fills both leading base arguments, followed by 0 and a single IMAGE asset entry.
        /// </summary>
        public GILeaderboardPoint(string leaderboardId, string assetPath) : base(leaderboardId, leaderboardId, 0, new Dictionary<TEAssetType, string>() { { TEAssetType.IMAGE, assetPath } })
        {
        }

        public override GameItemType Type => GameItemType.LeaderboardPoint;
    }
}
