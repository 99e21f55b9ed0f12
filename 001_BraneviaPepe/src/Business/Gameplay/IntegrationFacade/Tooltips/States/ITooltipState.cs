/*
 * Defines one state of the tooltip flow. It is entered and exited on transitions and is fed fresh
 * quest, goal and event quest lists along with the main HUD item. It is then asked for the next
 * item, told by id when an item is claimed, and queried whether an item is queued.
 */
using System.Collections.Generic;

using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade.Tooltips.States
{
    public interface ITooltipState
    {
        void OnEnter();
        void OnExit();
        
        void UpdateQuests(List<DailyGoalOrQuestInfo> quests, DailyGoalOrQuestInfo mainHudItem);
        void UpdateGoals(List<DailyGoalOrQuestInfo> goals, DailyGoalOrQuestInfo mainHudItem);
        void UpdateEventQuests(List<EventQuestInfo> eventQuests, DailyGoalOrQuestInfo mainHudItem);
        
        DailyGoalOrQuestInfo GetNextItem();
        void OnItemClaimed(string id);
        bool HasQueuedItem(DailyGoalOrQuestInfo item);
    }
}
