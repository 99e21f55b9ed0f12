/*
 * Compares previous (local) and current (remote) league indices to decide which leagues to
 * announce as promotions and whether a demotion popup is needed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards
{
    public class LeaguePromotionRules
    {
        private readonly LeaguePromotionParameters _parameters;

        public LeaguePromotionRules(LeaguePromotionParameters parameters)
        {
            _parameters = parameters;
        }

        public List<int> GetPromotions()
        {
            List<int> result = null;

            int localLastPromotedLeague = _parameters.LocalCurrentLeague;
            int remoteLastPromotedLeague = _parameters.RemoteCurrentLeague;
            // A higher remote max means new max leagues were reached, so every league above the
            // local max up to the remote max is listed, e.g. maxes 2 and 4 give [3, 4].
            if (HasPromotionWithRewards())
            {
                localLastPromotedLeague = _parameters.LocalMaxLeague;
                remoteLastPromotedLeague = _parameters.RemoteMaxLeague;
            }
            else if (HasPromotionWithNoRewards())
            {
                // A rise in the current league that stays within the local max announces only the
                // remote current league, e.g. current 1 to 3 with local max 5 gives [3].
                localLastPromotedLeague = _parameters.RemoteCurrentLeague - 1;
                remoteLastPromotedLeague = _parameters.RemoteCurrentLeague;
            }

            // Returns null, not an empty list, when nothing is to be announced; the manager uses
            // null to go straight to the demotion check.
            if (remoteLastPromotedLeague > localLastPromotedLeague)
            {
                result = new List<int>();
                for (int i = localLastPromotedLeague + 1; i <= remoteLastPromotedLeague; i++)
                {
                    result.Add(i);
                }
            }

            return result;
        }

        public bool GetDemotion(out int result)
        {
            result = _parameters.RemoteCurrentLeague;
            // Demotion is reported when the current league dropped, or when a new max was reached
            // but the player now sits below it; the index is the remote current league either way,
            // e.g. max 2 to 4 with current 3 reports league 3.
            return _parameters.RemoteCurrentLeague < _parameters.LocalCurrentLeague || HasDemotionAfterReward();
        }

        private bool HasPromotionWithRewards()
        {
            return _parameters.RemoteMaxLeague > _parameters.LocalMaxLeague;
        }

        private bool HasPromotionWithNoRewards()
        {
            return _parameters.RemoteCurrentLeague > _parameters.LocalCurrentLeague &&
                   _parameters.LocalMaxLeague >= _parameters.RemoteCurrentLeague;
        }

        private bool HasDemotionAfterReward()
        {
            return _parameters.RemoteMaxLeague > _parameters.LocalMaxLeague &&
                   _parameters.RemoteCurrentLeague < _parameters.RemoteMaxLeague;
        }
    }
}
