/*
 * Routes quest, goal and event-quest data into two controllers, one for claimable items and one
 * for in-progress items, and answers each query by consulting both. Each update is forwarded to
 * both controllers with the same list and main HUD item. Event quests are first flattened into
 * plain quest infos. GetNextItem prefers the claimable controller and falls back to the
 * in-progress one only when the claimable one returns null. Between OnEnter and OnExit it listens
 * for TooltipItemMessage, and on each message it clears the queued item in both controllers.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade.Tooltips.States
{
    public class TooltipInGameState : ITooltipState
    {
        private readonly GoalOrQuestClaimableController _itemsClaimableController;
        private readonly GoalOrQuestInProgressController _itemsInProgressController;
        
        /// <summary>
        /// Both controllers receive the same three list references, so they start from identical
        /// data.
        /// </summary>
        public TooltipInGameState(List<DailyGoalOrQuestInfo> quests, List<DailyGoalOrQuestInfo> goals, List<DailyGoalOrQuestInfo> eventQuests)
        {
            _itemsClaimableController = new GoalOrQuestClaimableController(quests, goals, eventQuests);
            _itemsInProgressController = new GoalOrQuestInProgressController(quests, goals, eventQuests);
        }

        public void OnEnter()
        {
            MessageRouter.AddListener<TooltipItemMessage>(OnShowTooltipItem);
        }

        public void OnExit()
        {
            MessageRouter.RemoveListener<TooltipItemMessage>(OnShowTooltipItem);
        }

        public void UpdateQuests(List<DailyGoalOrQuestInfo> quests, DailyGoalOrQuestInfo mainHudItem)
        {
            _itemsClaimableController.UpdateQuests(quests, mainHudItem);
            _itemsInProgressController.UpdateQuests(quests, mainHudItem);
        }
        
        public void UpdateGoals(List<DailyGoalOrQuestInfo> goals, DailyGoalOrQuestInfo mainHudItem)
        {
            _itemsClaimableController.UpdateGoals(goals, mainHudItem);
            _itemsInProgressController.UpdateGoals(goals, mainHudItem);
        }


        /// <summary>
        /// Each event adds its related quests and, when present, its bonus quest; e.g. two events
        /// with three related quests each and one bonus quest give a flat list of seven.
        /// </summary>
        public void UpdateEventQuests(List<EventQuestInfo> eventQuests, DailyGoalOrQuestInfo mainHudItem)
        {
            var filteredEventQuests = new List<DailyGoalOrQuestInfo>();
            for (int i = 0; i < eventQuests.Count; i++)
            {
                EventQuestInfo eventQuest = eventQuests[i];
                filteredEventQuests.AddRange(eventQuest.RelatedQuests);
                if (eventQuest.BonusQuest != null)
                {
                    filteredEventQuests.Add(eventQuest.BonusQuest);
                }
            }
            _itemsClaimableController.UpdateEventQuests(filteredEventQuests, mainHudItem);
            _itemsInProgressController.UpdateEventQuests(filteredEventQuests, mainHudItem);
        }

        /// <summary>
        /// A null from both controllers means there is nothing to show.
        /// </summary>
        public DailyGoalOrQuestInfo GetNextItem()
        {
            DailyGoalOrQuestInfo item = _itemsClaimableController.GetNextItem();
            return item != null ? item : _itemsInProgressController.GetNextItem();
        }

        public void OnItemClaimed(string id)
        {
            _itemsClaimableController.OnItemClaimed(id);
            _itemsInProgressController.OnItemClaimed(id);
        }

        public bool HasQueuedItem(DailyGoalOrQuestInfo item)
        {
            return _itemsClaimableController.IsQueuedItem(item) || _itemsInProgressController.IsQueuedItem(item);
        }

        /// <summary>
        /// The message content is ignored, so any tooltip item message resets both queues.
        /// </summary>
        private void OnShowTooltipItem(TooltipItemMessage message)
        {
            _itemsClaimableController.ClearQueuedItem();
            _itemsInProgressController.ClearQueuedItem();
        }
    }
}
