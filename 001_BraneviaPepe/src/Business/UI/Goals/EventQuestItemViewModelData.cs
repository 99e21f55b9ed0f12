/*
 * One row of an event quest list: ItemType selects ribbon, bonus, normal or completed quest, and
 * the row carries event info, quest info and an OnQuestUpdate callback.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;

namespace Branevia.Pepe.Business.UI.Goals
{
    public struct EventQuestItemViewModelData
    {
        public enum ViewItemType
        {
            Ribbon,
            BonusQuest,
            NormalQuest,
            CompletedQuest
        }
        public ViewItemType ItemType;
        
        public EventQuestInfo EventQuestInfo;
        public DailyGoalOrQuestInfo Quest;

        public Action OnQuestUpdate;
    }
}
