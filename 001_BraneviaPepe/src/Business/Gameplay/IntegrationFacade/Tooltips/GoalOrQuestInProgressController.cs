/*
 * Tooltip controller for available items that have made some progress, since an item at progress 0
 * never qualifies.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade.Tooltips
{
    public class GoalOrQuestInProgressController : BaseGoalOrQuestController
    {
        public GoalOrQuestInProgressController(List<DailyGoalOrQuestInfo> quests, List<DailyGoalOrQuestInfo> goals, List<DailyGoalOrQuestInfo> eventQuests) :
            base(quests, goals, eventQuests)
        {
        }

        protected override bool IsValidItem(DailyGoalOrQuestInfo item)
        {
            return item.State == EGoalQuestState.Available &&
                   item.CurrentProgress > 0;
        }

        protected override bool IsHigherPriority(EGoalQuestType typeA, EGoalQuestType typeB)
        {
            // A DailyGoal always outranks the queued item, even another DailyGoal, so the latest
            // daily goal takes the slot; other types need a greater enum value.
            return typeA == EGoalQuestType.DailyGoal || typeA > typeB;
        }
    }
}
