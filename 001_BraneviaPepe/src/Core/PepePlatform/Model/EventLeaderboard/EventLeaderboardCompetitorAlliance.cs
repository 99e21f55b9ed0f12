/*
 * Alliance entry on an event leaderboard, built directly from the transport alliance record; it
 * adds no fields, so InternalCopy has nothing to copy beyond the base values.
 */
using Pepe.Client.Services.Transport.Leaderboards.Event;

// ReSharper disable CheckNamespace
namespace Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard
{
    public sealed class EventLeaderboardCompetitorAlliance : BaseEventLeaderboardCompetitor
    {
        public EventLeaderboardCompetitorAlliance(TLeaderboardEventAllianceInformation info) : base(info.Position, info.Claimed, info.League, info.Score, info.Tier, info.AllianceInfo)
        {
        }
	    
        protected override void InternalCopy(BaseEventLeaderboardCompetitor other)
        {
            // Do nothing
        }
    }
}
