/*
 * Player entry on an event leaderboard. The base class takes position, score, tier and alliance
 * from the transport record, and this class adds the player's name, level, id and title. Base Copy
 * first copies the shared values and then calls InternalCopy here for the player fields.
 */
using Pepe.Client.Services.Transport.Leaderboards.Event;
// ReSharper disable CheckNamespace

namespace Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard
{
    public sealed class EventLeaderboardCompetitorPlayer : BaseEventLeaderboardCompetitor
    {
        public EventLeaderboardCompetitorPlayer(TLeaderboardEventPlayerInformation info) : base(info.Position, info.Claimed, info.League, info.Score, info.Tier, info.AllianceInfo)
        {
            PlayerName = info.PlayerName;
            PlayerLevel = info.PlayerLevel;
            PlayerId = info.PlayerId;
            PlayerTitle = info.PlayerTitle;
        }
		
        public string PlayerName { get; private set; }
        public int PlayerLevel { get; private set; }
        public string PlayerId { get; private set; }
        public string PlayerTitle { get; private set; }

        /// <summary>
        /// other must be an EventLeaderboardCompetitorPlayer: the as cast yields null for any other
        /// type, and the next line would then throw.
        /// </summary>
        protected override void InternalCopy(BaseEventLeaderboardCompetitor other)
        {
            var typed = other as EventLeaderboardCompetitorPlayer;
            PlayerName = typed.PlayerName;
            PlayerLevel = typed.PlayerLevel;
            PlayerId = typed.PlayerId;
            PlayerTitle = typed.PlayerTitle;
        }
		
        /// <summary>
        /// Single-line text of every field for logging; AllianceInfo is rendered through its own
        /// ToString.
        /// </summary>
        public override string ToString()
        {
            var formattedMessage =  $"PlayerId: {PlayerId} " +
                                    $"PlayerName: {PlayerName} " +
                                    $"PlayerLevel: {PlayerLevel} " +
                                    $"PlayerTitle: {PlayerTitle} " +
                                    $"Claimed: {Claimed} " +
                                    $"League: {League} " +
                                    $"Position: {Position} " +
                                    $"Score: {Score} " +
                                    $"Tier: {Tier} " +
                                    $"Alliance: {AllianceInfo}";
            return formattedMessage;
        }
    }
}
