/*
 * Npmt matchmaking entry keyed by an integer id that passes 0 as the crate ready time to the base.
 */
namespace Branevia.Pepe.Core.PepePlatform.Model {
	using System.Collections.Generic;
	using Business.Gameplay.TownRaid;
	using Services.GameItem.Model;

	public class NpmtMatchmakingEntry : MatchmakingEntry {
		public NpmtMatchmakingEntry(int npmtId, string name, int level, int rating, string regionId, GICrate crate, int crateOpenCost, IEnumerable<BaseTownRaidCharAttribs> defenderIdList)
			: base(name, level, rating, regionId, crate, crateOpenCost, 0L, defenderIdList) {
			this.NpmtId = npmtId;
		}

		public override EMatchmakingEntryType EntryType { get { return EMatchmakingEntryType.Npmt; } }
		public int NpmtId { get; private set; }

		/// <summary>
		/// currentTime is ignored, so the crate always reports its full opening time as remaining.
		/// </summary>
		public override int CrateRemainingTimeToOpenInSeconds(long currentTime) {
			return this.CrateTotalTimeToOpenInSeconds();
		}
	}
}
