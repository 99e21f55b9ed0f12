/*
 * Message that carries the updated daily goal list to its listeners.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
    public class DailyGoalsUpdatedMessage
    {
        public List<DailyGoalOrQuestInfo> DailyGoalsList;
    }
}
