/*
 * Converts a revenge info response into client data: level, name, player id, rating, region and
 * the opponent's defenders. MatchmakingEntry's revenge constructor reads these fields and takes
 * over the Defenders list itself.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Pepe.Client.Services.Transport.Battle;

namespace Branevia.Pepe.Core.PepePlatform.Model
{
    public class RevengeInfoResult
    {
        public RevengeInfoResult(TRevengeInfoResponse response)
        {
            Level = response.Level;
            Name = response.Name;
            PlayerId = response.PlayerId;
            Rating = response.Rating;
            Region = response.Region;
            // response.DefenderList must be non-null. Defenders are converted one by one and keep
            // their order.
            Defenders = new List<RemoteTownRaidCharAttribs>(response.DefenderList.Count);
            
            for (var i = 0; i < response.DefenderList.Count; i++)
            {
                Defenders.Add(new RemoteTownRaidCharAttribs(response.DefenderList[i]));
            }
        }

        public List<RemoteTownRaidCharAttribs> Defenders { get; private set; }
        public int Level { get; private set; }
        public string Name { get; private set; }
        public string PlayerId { get; private set; }
        public int Rating { get; private set; }
        public string Region { get; private set; }
    }
}
