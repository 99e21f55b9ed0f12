/*
 * Collects the outcome of a finished battle and the server's reply to it, so end-of-match screens
 * can read both. The constructor subscribes to two router messages and Dispose removes those
 * listeners. An EndMatchMessage records victory, stars and crate, then branches on whether
 * BattleModeFacade has a current stage: campaign stages notify matchmaking with a callback, while
 * raids report the end along with the attacker ids. The end screen is shown right away, and the
 * reply arrives later through CampaignStageEndedResponse or a TownRaidStatusMessage. Either reply
 * stores its rewards and raises OnEndMatchRequestResponseReceived.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Queue;
using Frictionless;

namespace Branevia.Pepe.Business.UI.EndMatch
{
    /// <summary>
    /// Data by battle mode
    /// </summary>
    public class EndMatchService : IDisposable
    {
        public bool CrateReceivedConfirmed { get; private set; }
        public bool IsVictory { get; private set; }
        /// <summary>
        /// Raw star count; the view model turns it into three flags using thresholds of 1, 2 and 3.
        /// </summary>
        public int Stars { get; private set; }
        public bool WonCrate { get; private set; }
        /// <summary>
        /// Each reply replaces the whole list rather than adding to it, so the previous match's
        /// rewards stay here until the new reply arrives.
        /// </summary>
        public List<GIItemDropEntity> Rewards { get; private set; }
        /// <summary>
        /// Trophies, AtRewardLimit and NextRewardReset are set only by a raid reply, so a campaign
        /// match leaves the last raid's values in place.
        /// </summary>
        public int Trophies { get; private set; }
        public bool AtRewardLimit { get; private set; }
        /// <summary>
        /// The view model subtracts GlobalTimeFacade.ServerTime from this value and divides by
        /// 1000, so both values share one time unit.
        /// </summary>
        public long NextRewardReset { get; private set; }

        /// <summary>
        /// Raised after a reply has been stored, from either path; it is not raised when a raid
        /// ends without success.
        /// </summary>
        public event Action OnEndMatchRequestResponseReceived;

        public EndMatchService()
        {
            Rewards = new List<GIItemDropEntity>();
            MessageRouter.AddListener<EndMatchMessage>(OnEndMatchMessage);
            MessageRouter.AddListener<TownRaidStatusMessage>(RaidAttackResponse);
        }

        public void Dispose()
        {
            MessageRouter.RemoveListener<EndMatchMessage>(OnEndMatchMessage);
            MessageRouter.RemoveListener<TownRaidStatusMessage>(RaidAttackResponse);
        }

        private void OnEndMatchMessage(EndMatchMessage obj)
        {
            CrateReceivedConfirmed = false;
            IsVictory = obj.WonBattle;
            Stars = obj.Stars;
            WonCrate = obj.WonCrate;

            var matchMakingFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
            // A non-null CurrentStage selects the campaign path; null is treated as a raid.
            var stageInfo = ServiceFactory.Instance.Resolve<BattleModeFacade>().CurrentStage;

            if (stageInfo != null)
            {
                // The interstitial is queued before the server call, so it is queued whether or
                // not a reply ever comes.
                ServiceFactory.Instance.Resolve<QueueService>().Enqueue(new PostBattleInterstitialQueueCommand(BattleType.Campaign, IsVictory));
                matchMakingFacade.NotifyEndCampaignStage(IsVictory, Stars, CampaignStageEndedResponse);
            }
            else
            {
                //Raid match
                ServiceFactory.Instance.Resolve<QueueService>().Enqueue(new PostBattleInterstitialQueueCommand(BattleType.Competitive, IsVictory));

                // The capacity is preset to the attacker count; each attacker's PlayerItemId is
                // added in list order.
                var playerIds = new List<string>(matchMakingFacade.Attackers.Count);

                for (int i = 0; i < matchMakingFacade.Attackers.Count; i++)
                {
                    playerIds.Add(matchMakingFacade.Attackers[i].PlayerItemId);
                }

                // No callback is passed here; the raid reply comes back as a TownRaidStatusMessage
                // handled by RaidAttackResponse.
                matchMakingFacade.RaidEnd(obj.EndedBattleInstance, IsVictory, Stars, playerIds);
            }

            // Shown before any reply, with stageInfo null for raids; the view model uses that null
            // to choose the competitive layout.
            ServiceFactory.Instance.Resolve<EndMatchFacade>().ShowEndMatch(stageInfo);
        }

        private void CampaignStageEndedResponse(List<GIItemDropEntity> giItemDropEntities)
        {
            Rewards = giItemDropEntities;
            SendEndMatchRequestResponseReceived();
        }

        private void RaidAttackResponse(TownRaidStatusMessage msg)
        {
            // Messages with any other raid status are ignored.
            if (msg.Status != EPlayerRaidState.Ended)
                return;

            if (!msg.Success)
            {
                // On failure the UI state is cleared and the game returns to CityBuilder; the
                // response event is not raised.
                ServiceFactory.Instance.Resolve<UiFlowFacade>().UiState = UiStateHelper.None;
                ServiceFactory.Instance.Resolve<PepeStateManager>().RequestStateChange(GameState.CityBuilder);
                return;
            }

            Rewards = msg.ItemDrops;
            Trophies = msg.TrophiesEarned;
            AtRewardLimit = msg.AtRewardLimit;
            NextRewardReset = msg.NextRewardReset;
            SendEndMatchRequestResponseReceived();

        }

        private void SendEndMatchRequestResponseReceived()
        {
            OnEndMatchRequestResponseReceived?.Invoke();
        }
    }
}
