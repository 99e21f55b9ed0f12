/*
 * Read-only bundle holding the result of one daily goal fetch, passed to the merge step and to the
 * caller's callback.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
    public class GetDailyGoalsResult
    {
        public readonly List<DailyGoalOrQuestInfo> NonHeaderDailyGoals;
        public readonly DailyGoalOrQuestInfo HeaderDailyGoal;
        /// <summary>
        /// A value of zero or less leaves the stored reset time unchanged.
        /// </summary>
        public readonly long NextResetTime;

        public GetDailyGoalsResult(List<DailyGoalOrQuestInfo> nonHeaderDailyGoals, DailyGoalOrQuestInfo headerDailyGoal, long nextResetTime)
        {
            NonHeaderDailyGoals = nonHeaderDailyGoals;
            HeaderDailyGoal = headerDailyGoal;
            NextResetTime = nextResetTime;
        }
    }
}
