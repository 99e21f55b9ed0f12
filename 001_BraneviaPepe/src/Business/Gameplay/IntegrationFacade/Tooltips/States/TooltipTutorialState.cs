/*
 * Acts as the tooltip state during the tutorial. Every update and claim call is ignored,
 * GetNextItem yields null and HasQueuedItem yields false. Between OnEnter and OnExit it listens
 * for TutorialFinishedMessage. On that message it asks the provider to switch to a
 * TooltipInGameState seeded from the goals and quests facade.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade.Tooltips.States
{
    //Doing nothing here, just waiting for tutorial to end 
    internal class TooltipTutorialState : ITooltipState
    {
        private readonly GoalsAndQuestsTooltipProvider _tooltipProvider;

        internal TooltipTutorialState(GoalsAndQuestsTooltipProvider tooltipProvider)
        {
            _tooltipProvider = tooltipProvider;
        }

        public void OnEnter()
        {
            MessageRouter.AddListener<TutorialFinishedMessage>(OnTutorialFinished);
        }

        public void OnExit()
        {
            MessageRouter.RemoveListener<TutorialFinishedMessage>(OnTutorialFinished);
        }

        public void UpdateQuests(List<DailyGoalOrQuestInfo> quests, DailyGoalOrQuestInfo mainHudItem)
        {
            
        }

        public void UpdateGoals(List<DailyGoalOrQuestInfo> goals, DailyGoalOrQuestInfo mainHudItem)
        {
            
        }

        public void UpdateEventQuests(List<EventQuestInfo> eventQuests, DailyGoalOrQuestInfo mainHudItem)
        {
            
        }

        public DailyGoalOrQuestInfo GetNextItem()
        {
            return null;
        }

        public void OnItemClaimed(string id)
        {
            
        }

        public bool HasQueuedItem(DailyGoalOrQuestInfo item)
        {
            return false;
        }

        /// <summary>
        /// The facade is resolved only when the tutorial ends. The new state receives quests,
        /// non-header daily goals and event quests, with each getter called with true.
        /// </summary>
        private void OnTutorialFinished(TutorialFinishedMessage message)
        {
            var getInformation = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            _tooltipProvider.ChangeState(new TooltipInGameState(getInformation.GetQuestsCached(true), getInformation.GetNonHeaderDailyGoalsCached(true),
                getInformation.GetEventQuestsQuests(true)));
        }
    }
}
