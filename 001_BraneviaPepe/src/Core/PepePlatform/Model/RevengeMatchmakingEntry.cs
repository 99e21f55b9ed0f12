/*
 * Matchmaking entry of type Revenge that records a revenge id and a player id on top of the base
 * fields. Like player entries, it passes the crate ready time in milliseconds to the base class.
 */
namespace Branevia.Pepe.Core.PepePlatform.Model {
	using System.Collections.Generic;
	using Business.Gameplay.TownRaid;
	using Services.GameItem.Model;
	public class RevengeMatchmakingEntry : MatchmakingEntry {
		public RevengeMatchmakingEntry(string revengeId, string playerId, string name, int level, int rating, string regionId, GICrate crate, string playerCrateId, int crateOpenCost, long crateReadyAtMillis, IEnumerable<BaseTownRaidCharAttribs> defenderIdList)
			: base(name, level, rating, regionId, crate, crateOpenCost, crateReadyAtMillis, defenderIdList) {
			RevengeId = revengeId;
			PlayerId = playerId;
		}
		public string PlayerId { get; private set; }
		public string RevengeId { get; private set; }
		public override EMatchmakingEntryType EntryType { get { return EMatchmakingEntryType.Revenge; } }
	}
}
