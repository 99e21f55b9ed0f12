/*
 * Base for entries on an event leaderboard, built from transport values. The constructor turns the
 * server's zero-based position into a one-based rank. It treats a zero score as unranked and wraps
 * the alliance data when present. Copy moves the shared values from another entry and then calls
 * the subclass's InternalCopy for its own fields, and CompareTo orders entries by Position.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Pepe.Client.Services.Transport.Leaderboards.Event;
using Pepe.Client.Services.Transport.Leaderboards.Event.Alliance;

// ReSharper disable CheckNamespace
namespace Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard
{
    public abstract class BaseEventLeaderboardCompetitor : IComparable<BaseEventLeaderboardCompetitor>
    {
        protected BaseEventLeaderboardCompetitor(int position, bool claimed, int league, int score, int tier, TAllianceInfo allianceInfo)
        {
            Claimed = claimed;
            League = league;
            Score = score;
			
            // A zero score ignores the server's position and tier: the entry shows Tier 1 and
            // Position -1.
            if (Score == 0)
            {
                Tier = 1;
                Position = -1;
            }
            else
            {
                Tier = tier;
                // Example: server position 0 with score 50 becomes Position 1.
                Position = position + 1; // from the server, position is zero based
            }

            if (allianceInfo != null)
            {
                AllianceInfo = new LeaderboardAllianceInfo(allianceInfo);
            }
        }
		
        public int Position { get; set; }
        public bool Claimed { get; set; }
        public int League { get; private set; }
        public int Score { get; set; }
        public int Tier { get; private set; }
        public LeaderboardAllianceInfo AllianceInfo { get; protected set; }
		
        /// <summary>
        /// Copies the base values, including the AllianceInfo reference, and then lets the subclass
        /// copy its own fields through InternalCopy.
        /// </summary>
        public void Copy(BaseEventLeaderboardCompetitor other)
        {
            // Copy base information
            Position = other.Position;
            Claimed = other.Claimed;
            League = other.League;
            Score = other.Score;
            Tier = other.Tier;
            AllianceInfo = other.AllianceInfo;
			
            // Copy subclass information
            InternalCopy(other);
        }
		
        /// <summary>
        /// Sorts ascending by Position, so unranked entries (-1) come before rank 1; a null other
        /// compares as equal.
        /// </summary>
        public int CompareTo(BaseEventLeaderboardCompetitor other)
        {
            if (other == null) return 0;
			
            if (Position > other.Position)
                return 1;
            if (Position < other.Position)
                return -1;
			
            return 0;
        }
		
        protected abstract void InternalCopy(BaseEventLeaderboardCompetitor other);
    }
}
