/*
 * Messages that carry the updated quest list and the updated event quest list to listeners.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
    public class QuestsUpdatedMessage
    {
        public List<DailyGoalOrQuestInfo> QuestsList;
    }

    public class EventQuestsUpdatedMessage
    {
        public List<EventQuestInfo> EventQuestsList;
    }
}
