/*
 * Builds promotion popups one league at a time as an asynchronous chain.
 * DownloadAndEnqueueNextPopup takes the next promotion index, fetches that league's leaderboard
 * image through AssetFacade, then its rewards through LeaderboardFacade, then enqueues a popup
 * command, which starts the same step for the next index. Once every index is used it calls the
 * demotion check callback, so popups are queued in index order and the demotion check comes after
 * them. The index list and a cursor into it are the state shared across these callbacks.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Services.Queue;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards
{
    public class LeaguePromotionQueue
    {
        private readonly Action<List<LeaderboardLeagueInfo>, LeaguePromotionRules> _checkDemotion;

        private readonly LeaguePromotionRules _rules;
        private readonly List<LeaderboardLeagueInfo> _leagues;
        private readonly List<int> _promotionIndices;
        /// <summary>
        /// Advanced before the downloads start, so inside the callbacks it already points past the
        /// league being handled.
        /// </summary>
        private int _currentIndex;

        public LeaguePromotionQueue(List<LeaderboardLeagueInfo> leagues, List<int> promotionIndices, LeaguePromotionRules rules, Action<List<LeaderboardLeagueInfo>, LeaguePromotionRules> checkDemotion)
        {
            _leagues = leagues;
            _promotionIndices = promotionIndices;
            _rules = rules;
            _checkDemotion = checkDemotion;
            _currentIndex = 0;
        }

        public void DownloadAndEnqueueNextPopup(bool promotedToNewMaxLeague = false)
        {
            if (_currentIndex >= _promotionIndices.Count)
            {
                _checkDemotion(_leagues, _rules);
                return;
            }
            
            // Post-increment reads the cursor and advances it; with indices [3, 4] the first call
            // picks league 3 and leaves the cursor at 1.
            LeaderboardLeagueInfo league = _leagues[_promotionIndices[_currentIndex++]];

            string assetId;
            if (league.AssetMap.TryGetValue(TEAssetType.LEADERBOARDS, out assetId))
            {
                DownloadLeagueAsset(league, assetId, promotedToNewMaxLeague);
            }
            else
            {
                Debug.LogErrorFormat("League Asset map has no key {0}", TEAssetType.LEADERBOARDS);
            }
        }

        #region Private Methods
        private void DownloadLeagueAsset(LeaderboardLeagueInfo league, string assetId, bool promotedToNewMaxLeague = false)
        {
            // The downloaded texture is handed on to the rewards step together with the league and
            // the new-max flag.
            ServiceFactory.Instance.Resolve<AssetFacade>().GetAssetByIdAsync<Texture2D>(assetId, (Texture2D responseAsset, string sourceId) =>
            {
                GetRewards(responseAsset, league, promotedToNewMaxLeague);
            });
        }

        private void GetRewards(Texture2D leagueAsset, LeaderboardLeagueInfo league, bool promotedToNewMaxLeague = false)
        {
            LeaderboardFacade leaderboardFacade = ServiceFactory.Instance.Resolve<LeaderboardFacade>();
            leaderboardFacade.GetRewards(league.LeagueId, (LeaderboardRewardsInfo reseponse) =>
            {
                // Because the cursor was advanced already, the last flag is true for the final
                // league: with two indices, the second message sees cursor 2 and count 2.
                EnqueueCommand(new LeaguePromotionMessage(league, leagueAsset, reseponse, _currentIndex >= _promotionIndices.Count, promotedToNewMaxLeague));
            });
        }

        private void EnqueueCommand(LeaguePromotionMessage message)
        {
            ChangeStateMessageQueueCommand<LeaguePromotionMessage> command = new ChangeStateMessageQueueCommand<LeaguePromotionMessage>("LEADERBOARDS_PROMOTION", message, EQueuePriority.LeaguePromotion);
            ServiceFactory.Instance.Resolve<QueueService>().Enqueue(command, true);

            // The next league starts only after this popup is enqueued, which keeps queue order
            // equal to index order; the new-max flag is carried forward unchanged.
            DownloadAndEnqueueNextPopup(message.IsNewMaxLeague);
        }
        #endregion
    }
}
