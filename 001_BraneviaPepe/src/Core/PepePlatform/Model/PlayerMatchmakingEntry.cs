/*
 * Matchmaking entry of type Player that adds the player's id and crate id to the base fields. It
 * passes the crate ready time in milliseconds to the base class, while Npmt entries pass 0.
 */
namespace Branevia.Pepe.Core.PepePlatform.Model {
	using System.Collections.Generic;
	using Business.Gameplay.TownRaid;
	using Services.GameItem.Model;
	public class PlayerMatchmakingEntry : MatchmakingEntry {
		public PlayerMatchmakingEntry(string playerId, string name, int level, int rating, string regionId, GICrate crate, string playerCrateId, int crateOpenCost, long crateReadyAtMillis, IEnumerable<BaseTownRaidCharAttribs> defenderIdList)
			: base(name, level, rating, regionId, crate, crateOpenCost, crateReadyAtMillis, defenderIdList) {
			PlayerId = playerId;
			PlayerCrateId = playerCrateId;
		}
		public override EMatchmakingEntryType EntryType { get { return EMatchmakingEntryType.Player; } }
		public string PlayerId { get; private set; }
		public string PlayerCrateId { get; private set; }
	}
}
