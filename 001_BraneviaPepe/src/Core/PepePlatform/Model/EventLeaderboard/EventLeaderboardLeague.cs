/*
 * Wraps one transport league in a client model, copying its size, asset id, ribbon color and
 * localization map and reading the TITLE key into NameLocKey. Each tier is converted with its list
 * position as TierIndex. The localization map must be non-null, and a null tier list yields an
 * empty Tiers.
 */
using Pepe.Client.Services.Transport.Leaderboards.Event;
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard
{
    public class EventLeaderboardLeague
    {
        public readonly int Size;
        public readonly string AssetObjectId;
        public readonly List<EventLeaderboardTier> Tiers;
        public readonly Dictionary<string, string> LocalizationKeyMap;
        public readonly string NameLocKey;
        public readonly string RibbonColor;

        public EventLeaderboardLeague(TLeague league)
        {
            Size = league.Size;
            AssetObjectId = league.AssetObject;
            LocalizationKeyMap = league.LocalizationKeyMap;
            LocalizationKeyMap.TryGetValue("TITLE", out NameLocKey);
            RibbonColor = league.RibbonColor;
            Tiers = new List<EventLeaderboardTier>();
            if (league.Tiers != null)
            {
                for (int i = 0; i < league.Tiers.Count; i++)
                {
                    Tiers.Add(new EventLeaderboardTier(league.Tiers[i], i));
                }
            }
        }
    }
}
