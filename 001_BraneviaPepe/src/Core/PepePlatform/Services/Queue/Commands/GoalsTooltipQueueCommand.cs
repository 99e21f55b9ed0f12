/*
 * Queues showing a tooltip for one daily goal or quest, limited to the city builder or home screen
 * after the tutorial.
 */
using System;
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class GoalsTooltipQueueCommand: BaseQueueCommand
    {
        private readonly DailyGoalOrQuestInfo _item;
        private readonly Func<DailyGoalOrQuestInfo, bool> _checkQueuedItemFunc;
             
        public GoalsTooltipQueueCommand(DailyGoalOrQuestInfo item, EQueuePriority priority, Func<DailyGoalOrQuestInfo, bool> checkQueuedItemFunc) : base(priority)
        {
            _item = item;
            _checkQueuedItemFunc = checkQueuedItemFunc;
            AddConstraint(new AtCityBuilderOrHomeScreenStateConstraint());
            AddConstraint(new TutorialFinishedConstraint());
        }

        public override bool IsValid()
        {
            // The caller's function decides whether the queued item still applies, so a command
            // whose item no longer qualifies becomes invalid.
            return base.IsValid() && _checkQueuedItemFunc.Invoke(_item);
        }

        public override void Execute()
        {
            // Only a message is raised; no UI state change happens here.
            MessageRouter.RaiseMessage(new TooltipItemMessage(_item));
        }
    }
}
