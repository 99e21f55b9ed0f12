/*
 * Turns a promotion check response into queued league popups. CheckPromotion asks the leaderboard
 * service for the player's previous and current league indices. SetupPromotionAndDemotion must
 * then be called with that response and the league list, which it indexes by league index. It
 * stores the four indices, asks LeaguePromotionRules for promoted leagues, and either hands them
 * to a LeaguePromotionQueue, which calls CheckDemotion after its last popup, or goes straight to
 * CheckDemotion. HasPlayerBeenPromotedTo reads the stored indices, so it returns false until setup
 * has run.
 */
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Services.Queue;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;
using Frictionless;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards
{
    public class LeaguePromotionManager
    {
        private readonly BaseLeaderboardService _leaderboardService;
        private readonly string _playerId;

        /// <summary>
        /// Null until SetupPromotionAndDemotion runs; HasPlayerBeenPromotedTo checks for that.
        /// </summary>
        private LeaguePromotionParameters _promotionLeagueIndices;

        public LeaguePromotionManager(BaseLeaderboardService leaderboardService, string playerId)
        {
            _leaderboardService = leaderboardService;
            _playerId = playerId;
        }

        public void CheckPromotion(System.Action<CheckPromotionResponse> successCallback)
        {
            _leaderboardService.CheckPromotion(_playerId, successCallback);
        }

        public void SetupPromotionAndDemotion(List<LeaderboardLeagueInfo> leagues, CheckPromotionResponse checkPromotionResponse)
        {
            // Previous fills the local side and Current the remote side of the parameters that the
            // rules compare.
            int localCurrentLeague = checkPromotionResponse.Previous.CurrentLeagueIndex;
            int localMaxLeague = checkPromotionResponse.Previous.MaxLeagueIndex;
            int remoteCurrentLeague = checkPromotionResponse.Current.CurrentLeagueIndex;
            int remoteMaxLeague = checkPromotionResponse.Current.MaxLeagueIndex;
            _promotionLeagueIndices = new LeaguePromotionParameters(localCurrentLeague, localMaxLeague, remoteCurrentLeague, remoteMaxLeague);

            LeaguePromotionRules promotionRules = new LeaguePromotionRules(_promotionLeagueIndices);

            List<int> promotions = promotionRules.GetPromotions();
            if (promotions != null)
            {
                // The flag is true only when the current max index exceeds the previous one, e.g.
                // previous max 2 and current max 4 give true; the queue carries it unchanged into
                // every popup message.
                SetupPromotion(leagues, promotions, promotionRules, remoteMaxLeague > localMaxLeague);
            }
            else
            {
                CheckDemotion(leagues, promotionRules);
            }
        }

        public bool HasPlayerBeenPromotedTo(int leagueIndex)
        {
            // A league counts as reached when its index is at or below the higher of the two max
            // indices, e.g. maxes 3 and 5 make any index up to 5 true.
            return _promotionLeagueIndices != null && leagueIndex <= Mathf.Max(_promotionLeagueIndices.LocalMaxLeague, _promotionLeagueIndices.RemoteMaxLeague);
        }

        #region Private Methods
        private void SetupPromotion(List<LeaderboardLeagueInfo> leagues, List<int> indices, LeaguePromotionRules rules, bool promotedToNewMaxLeague = false)
        {
            LeaguePromotionQueue promotion = new LeaguePromotionQueue(leagues, indices, rules, CheckDemotion);
            promotion.DownloadAndEnqueueNextPopup(promotedToNewMaxLeague);
        }

        private void CheckDemotion(List<LeaderboardLeagueInfo> leagues, LeaguePromotionRules rules)
        {
            int demotedLeagueIndex;
            if (rules.GetDemotion(out demotedLeagueIndex))
            {
                // The league list is indexed by the remote current league index, so it must hold
                // that index or this throws.
                LeagueDemotionMessage message = new LeagueDemotionMessage(leagues[demotedLeagueIndex]);

                // Shares the promotion priority; when promotions exist this runs only after the
                // queue has enqueued its last popup, so the demotion command follows them.
                ChangeStateMessageQueueCommand<LeagueDemotionMessage> command = new ChangeStateMessageQueueCommand<LeagueDemotionMessage>("LEADERBOARDS_DEMOTION", message, EQueuePriority.LeaguePromotion);
                ServiceFactory.Instance.Resolve<QueueService>().Enqueue(command, true);
            }
        }
        #endregion
    }
}
