/*
 * Declares the contract for event quest services: cached quest lists with optional ordering, a
 * fetch that takes a wait in seconds between requests, a claim call that reports success with the
 * quest, and an update hook.
 */
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
    public abstract class BaseEventQuestService : DailyGoalsAndQuestsServiceBase
    {
        #region VARS
        /// <summary>
        /// A settable delegate property, not an event, so assigning it replaces any earlier
        /// handler.
        /// </summary>
        public Action<List<EventQuestInfo>> OnEventQuestsUpdated { get; set; }
        public abstract List<DailyGoalOrQuestInfo> QuestsCached { get; protected set; }
        #endregion

        #region LIFE_CYCLE
        public BaseEventQuestService(ClientServices parent) : base(parent)
        { }
        #endregion

        #region API
        public abstract List<DailyGoalOrQuestInfo> GetQuestsCached(bool shouldOrder);
        public abstract List<EventQuestInfo> GetEventQuestsCached(bool shouldOrder);

        public abstract void GetQuests(Action<List<DailyGoalOrQuestInfo>> successCallback, int timeToWaitBetweenRequestsSeconds);

        public abstract void ClaimQuest(DailyGoalOrQuestInfo quest, Action<bool, DailyGoalOrQuestInfo> callback);
        #endregion
    }
}
