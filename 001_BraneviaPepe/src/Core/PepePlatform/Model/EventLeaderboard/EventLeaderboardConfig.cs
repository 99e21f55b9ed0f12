/*
 * Holds the client-side configuration of one event leaderboard, built from a transport config
 * object and refreshable later through Update. The constructor copies the scalar fields and the
 * reward and localization maps, and pulls three localization keys out of the map. It wraps each
 * scoring rule, milestone and league in its model class, and the first league becomes
 * DefaultLeague. Update copies the data again onto the existing instance, so code holding the
 * object sees the new values without replacing its reference.
 */
using Pepe.Client.Services.Transport.Leaderboards.Event;
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard
{
    public class EventLeaderboardConfig
    {
        /// <summary>
        /// Filled once from LocalizationKeyMap in the constructor. Because they are readonly they
        /// keep those values after Update. A key missing from the map leaves its field null.
        /// </summary>
        public readonly string NameLocKey;
        public readonly string DescriptionLocKey;
        public readonly string ShortDescriptionLocKey;

        public EventLeaderboardConfig(TLeaderboardEventConfig config)
        {
            Id = config.Id;
            Name = config.Name;
            Priority = config.Priority;
            IsAllianceBased = config.AllianceBased;
            ScoreIcon = config.ScoreIcon;
            RewardScoreMap = config.RewardScoreMap;
            LocalizationKeyMap = config.LocalizationKeyMap;
            ViewSize = config.ViewSize;

            // LocalizationKeyMap must be non-null here, otherwise these lookups throw.
            LocalizationKeyMap.TryGetValue("TITLE", out NameLocKey);
            LocalizationKeyMap.TryGetValue("DESCRIPTION", out DescriptionLocKey);
            LocalizationKeyMap.TryGetValue("SHORT_DESCRIPTION", out ShortDescriptionLocKey);

            // Each list is created even when its source list is null, so Milestones, Leagues and
            // ScoringRules are never null but may be empty.
            ScoringRules = new List<EventLeaderboardScore>();
            if (config.ScoringRulesLocalization != null)
            {
                for (int i = 0; i < config.ScoringRulesLocalization.Count; i++)
                {
                    ScoringRules.Add(new EventLeaderboardScore(config.ScoringRulesLocalization[i]));
                }
            }

            Milestones = new List<EventLeaderboardMilestone>();
            if (config.Milestones != null)
            {
                for (int i = 0; i < config.Milestones.Count; i++)
                {
                    Milestones.Add(new EventLeaderboardMilestone(config.Milestones[i]));
                }
            }

            Leagues = new List<EventLeaderboardLeague>();
            if (config.Leagues != null)
            {
                for (int i = 0; i < config.Leagues.Count; i++)
                {
                    Leagues.Add(new EventLeaderboardLeague(config.Leagues[i]));   
                }
            }

            // With no leagues DefaultLeague is null, so callers must check it before use.
            DefaultLeague = (Leagues.Count > 0) ? Leagues[0] : null;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public int Priority { get; private set; }
        public bool IsAllianceBased { get; private set; }
        public string ScoreIcon { get; private set; }
        public int ViewSize { get; private set; }
        public List<EventLeaderboardMilestone> Milestones { get; }
        public List<EventLeaderboardLeague> Leagues { get; }
        public List<EventLeaderboardScore> ScoringRules { get; }
        public Dictionary<string, int> RewardScoreMap { get; private set; }
        public Dictionary<string, string> LocalizationKeyMap { get; private set; }
        public EventLeaderboardLeague DefaultLeague { get; private set; }

        /// <summary>
        /// Replaces the scalars and maps outright. Each list is cleared and rebuilt only when the
        /// incoming list is non-null, so a null list in the update keeps the current entries. The
        /// list instances themselves are reused, so references handed out earlier stay valid.
        /// DefaultLeague is recomputed from the resulting Leagues.
        /// </summary>
        public void Update(TLeaderboardEventConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Priority = other.Priority;
            IsAllianceBased = other.AllianceBased;
            ScoreIcon = other.ScoreIcon;
            RewardScoreMap = other.RewardScoreMap;
            LocalizationKeyMap = other.LocalizationKeyMap;
            if (other.ScoringRulesLocalization != null)
            {
                ScoringRules.Clear();

                for (int i = 0; i < other.ScoringRulesLocalization.Count; i++)
                {
                    ScoringRules.Add(new EventLeaderboardScore(other.ScoringRulesLocalization[i]));
                }
            }
            if (other.Milestones != null)
            {
                Milestones.Clear();

                for (int i = 0; i < other.Milestones.Count; i++)
                {
                    Milestones.Add(new EventLeaderboardMilestone(other.Milestones[i]));
                }
            }
            if (other.Leagues != null)
            {
                Leagues.Clear();

                for (int i = 0; i < other.Leagues.Count; i++)
                {
                    Leagues.Add(new EventLeaderboardLeague(other.Leagues[i]));
                }
            }

            DefaultLeague = (Leagues.Count > 0) ? Leagues[0] : null;
        }

        public override string ToString()
        {
            return $"Id: {Id} Name: {Name} Priority: {Priority} " +
                $"AllianceBased: {IsAllianceBased} ScoreIcon: {ScoreIcon} " +
                $"Milestones: {Milestones} Leagues: {Leagues}";
        }
    }
}
