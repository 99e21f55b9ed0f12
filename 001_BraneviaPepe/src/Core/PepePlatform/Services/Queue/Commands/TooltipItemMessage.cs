/*
 * Message carrying one daily goal or quest info, set at construction and read-only afterwards.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class TooltipItemMessage
    {
        public DailyGoalOrQuestInfo Item { get; private set; }
        public TooltipItemMessage(DailyGoalOrQuestInfo item)
        {
            this.Item = item;
        }
    }

}
