/*
 * Abstract contract for quest services: a cached quest list, fetching with a wait between
 * requests, claiming with a next-quest callback, and an optionally ordered read.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Quest;
using Pepe.Client.Services.Transport.quests;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
    public abstract class IQuestService : DailyGoalsAndQuestsServiceBase
    {
        public Action<List<DailyGoalOrQuestInfo>> OnQuestsUpdated;
        /// <summary>
        /// The protected setter lets a subclass replace the whole list, as QuestServiceOnline does
        /// when ordering, so callers should re-read it and not keep the old reference.
        /// </summary>
        public abstract List<DailyGoalOrQuestInfo> QuestsCached { get; protected set; }
        protected IQuestService(ClientServices pParent) : base(pParent) {}

        public abstract void ClaimQuest(DailyGoalOrQuestInfo quest, Action<bool, DailyGoalOrQuestInfo> callback);
        public abstract void GetQuests(Action<List<DailyGoalOrQuestInfo>> successCallback, int timeToWaitBetweenRequestsSeconds);
        public abstract List<DailyGoalOrQuestInfo> GetQuestsCached(bool shouldOrder, bool orderByName = false);
    }
    
}
