/*
 * Copies one transport scoring-rule entry, a localization key and its score text, into the client
 * model listed in EventLeaderboardConfig.ScoringRules.
 */
using Pepe.Client.Services.Transport.Leaderboards.Event;

namespace Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard
{
    public class EventLeaderboardScore
    {
        public readonly string LocalizationKey;
        public readonly string ScoreText;

        public EventLeaderboardScore(TScoreLocalization scoreLocalization)
        {
            LocalizationKey = scoreLocalization.LocalizationKey;
            ScoreText = scoreLocalization.ScoreText;
        }
    }
}
