/*
 * Turns goal, quest and event-quest updates into queued tooltip commands. Item selection is
 * delegated to an ITooltipState, which is a tutorial state until the tutorial is completed. After
 * each update the provider asks the state for a next item and, if one exists, enqueues a
 * minimum-priority GoalsTooltipQueueCommand on the QueueService and tries to run it.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Tooltips.States;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Branevia.Pepe.Core.PepePlatform.Services.Queue;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade.Tooltips
{
    public class GoalsAndQuestsTooltipProvider
    {
        private ITooltipState                   _state;
        /// <summary>
        /// Invoked on every update rather than once, so each update uses the main HUD item current
        /// at that moment.
        /// </summary>
        private MainHudQuestOrGoalProviderDelegate _mainHudQuestProviderDelagete;

        internal GoalsAndQuestsTooltipProvider(bool isTutorialCompleted, List<DailyGoalOrQuestInfo> quests, List<DailyGoalOrQuestInfo> goals, List<DailyGoalOrQuestInfo> eventQuests, MainHudQuestOrGoalProviderDelegate mainHudQuestProviderDelegate)
        {
            _mainHudQuestProviderDelagete = mainHudQuestProviderDelegate;
            _state = isTutorialCompleted ? (ITooltipState) new TooltipInGameState(quests, goals, eventQuests) : new TooltipTutorialState(this);
            _state.OnEnter();
        }

        public void UpdateQuests(List<DailyGoalOrQuestInfo> quests)
        {
            _state.UpdateQuests(quests, _mainHudQuestProviderDelagete());
            TryShowNextItem();
        }

        public void UpdateEventQuests(List<EventQuestInfo> eventQuests)
        {
            _state.UpdateEventQuests(eventQuests, _mainHudQuestProviderDelagete());
            TryShowNextItem();
        }

        public void UpdateGoals(List<DailyGoalOrQuestInfo> goals)
        {
            _state.UpdateGoals(goals, _mainHudQuestProviderDelagete());
            TryShowNextItem();
        }

        public void OnItemClaimed(string id)
        {
            _state.OnItemClaimed(id);
        }

        /// <summary>
        /// OnExit runs on the old state before OnEnter on the new one; the tutorial state is handed
        /// this provider at construction.
        /// </summary>
        public void ChangeState(ITooltipState newState)
        {
            _state.OnExit();
            _state = newState;
            _state.OnEnter();
        }

        /// <summary>
        /// After Dispose the state is null, so any further update, claim or state change on this
        /// provider dereferences null.
        /// </summary>
        public void Dispose()
        {
            _state.OnExit();
            _state = null;
        }

        private void TryShowNextItem()
        {
            DailyGoalOrQuestInfo item = _state.GetNextItem();
            if (item != null)
            {
                EnqueueTooltip(item);
            }
        }

        private void EnqueueTooltip(DailyGoalOrQuestInfo item)
        {
            // HasQueuedItem is read here, after the state has processed the update, and passed
            // into the command; the command is enqueued with false and execution is attempted
            // right away.
            GoalsTooltipQueueCommand command      = new GoalsTooltipQueueCommand(item, EQueuePriority.Minimum, _state.HasQueuedItem);
            QueueService             queueService = ServiceFactory.Instance.Resolve<QueueService>();
            queueService.Enqueue(command, false);
            queueService.TryExecute();
        }
    }
}
