using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Model;

namespace Branevia.Pepe.Core.PepePlatform.Services.Matchmaking.V1.Models.Contract
{
    /// <summary>
    /// The opponents a matchmaking search found, until when (server time) they stay offered, and how
    /// many refreshes of the search the player has left.
    /// </summary>
    public class MatchmakingSearchResult
    {
        public List<MatchmakingEntry> EntryList { get; private set; }
        public long Expiration { get; private set; }
        public int RefreseshesRemaining { get; private set; }

        public MatchmakingSearchResult(List<MatchmakingEntry> entryList, long expiration, int refreshesRemaining)
        {
            EntryList = entryList;
            Expiration = expiration;
            RefreseshesRemaining = refreshesRemaining;
        }
    }
}
