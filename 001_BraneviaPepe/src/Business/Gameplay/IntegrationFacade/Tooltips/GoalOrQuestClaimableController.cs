/*
 * Tooltip controller for items that have become claimable, where a queued item is displaced only
 * by one with a strictly greater EGoalQuestType value, so among equal types the one queued first
 * keeps the slot.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade.Tooltips
{
    public class GoalOrQuestClaimableController : BaseGoalOrQuestController
    {
        public GoalOrQuestClaimableController(List<DailyGoalOrQuestInfo> quests, List<DailyGoalOrQuestInfo> goals, List<DailyGoalOrQuestInfo> eventQuests) :
            base(quests, goals, eventQuests)
        {
        }

        protected override bool IsValidItem(DailyGoalOrQuestInfo item)
        {
            return item.State == EGoalQuestState.Claimable;
        }

        protected override bool IsHigherPriority(EGoalQuestType typeA, EGoalQuestType typeB)
        {
            return typeA > typeB;
        }
    }
}
