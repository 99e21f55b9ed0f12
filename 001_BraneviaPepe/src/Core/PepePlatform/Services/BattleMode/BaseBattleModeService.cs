/*
 * Abstract contract for a battle-mode sub-service: it lists campaigns, requests stage starts, ends
 * and auto-wins with callbacks, refreshes campaign and stage data, and can pause and resume error
 * notification. No behaviour is defined here.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Gameplay.TownRaid;

namespace Branevia.Pepe.Core.PepePlatform.Services.BattleMode
{
    public abstract class BaseBattleModeService : IClientSubService
    {
        protected BaseBattleModeService(ClientServices services) : base(services)
        {
        }

        public abstract List<CampaignInfo> GetCampaigns();

        public abstract void RequestStartStage(StageInfo stage, Action successCallback, Action errorCallback);

        /// <summary>
        /// The two power maps are optional and default to null; the drop list is delivered through
        /// the action callback.
        /// </summary>
        public abstract void RequestEndStage(StageInfo stage, List<string> fightRecords,
            IEnumerable<BaseTownRaidCharAttribs> segmentAttributes, int retryCount, bool timeStarterActivated,
            Action<List<GIItemDropEntity>> action, Dictionary<string, int> attackersPowerMap = null, Dictionary<string, int> defendersPowerMap = null);

        public abstract void RequestUpdatedCampaignInfo(string campaignId, Action callback = null);

        public abstract void RefreshStage(StageInfo stage);

        /// <summary>
        /// Meant to be paired with ResumeErrorNotification.
        /// </summary>
        public abstract void PauseErrorNotification();

        public abstract void ResumeErrorNotification();

        public abstract void RequestStageAutoWin(StageInfo stage,
            Action<List<GIItemDropEntity>> successCallback);
    }
}
