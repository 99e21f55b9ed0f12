/*
 * Abstract contract for daily goal services: cached goal lists, the next reset time, fetching and
 * claiming. OnDailyGoalsUpdated is the delegate through which implementations publish refreshed
 * lists.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
    public abstract class IDailyGoalsService : DailyGoalsAndQuestsServiceBase
    {
        /// <summary>
        /// A public delegate field, not an event, so assigning to it with = replaces every earlier
        /// subscriber.
        /// </summary>
        public Action<List<DailyGoalOrQuestInfo>> OnDailyGoalsUpdated;
        
        /// <summary>
        /// A single header entry of type DailyGoal, created once per service instance and never
        /// reassigned.
        /// </summary>
        public readonly DailyGoalOrQuestInfo HeaderDailyGoal = new DailyGoalOrQuestInfo(EGoalQuestType.DailyGoal);
        public abstract List<DailyGoalOrQuestInfo> AllDailyGoalsCached { get; }
        public abstract List<DailyGoalOrQuestInfo> NonHeaderDailyGoalsCached { get; }
        public abstract long NextResetDailyGoalsTimestamp { get; }

        protected IDailyGoalsService(ClientServices pParent) : base(pParent)
        {
        }

        public abstract void ClaimDailyQuest(DailyGoalOrQuestInfo dailyGoal, Action<bool> callback);
        public abstract void GetDailyQuests(Action<GetDailyGoalsResult> successCallback, int timeToWaitBetweenRequestsSeconds);
        public abstract List<DailyGoalOrQuestInfo> GetNonHeaderDailyGoalsCached(bool shouldOrder, bool orderByName = false);
    }
}
