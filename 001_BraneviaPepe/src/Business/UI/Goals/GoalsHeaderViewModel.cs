/*
 * Shows the facade's HeaderDailyGoal as the daily goals header card through the base
 * GoalsItemViewModel, adding a cooldown flag and a claimable flag. While shown, it refreshes on
 * daily goal updates, on claim completion, and just before the UI switches to DAILY_GOALS. Each
 * refresh reassigns DailyGoalOrQuest from the facade and then runs the base
 * RefreshDailyQuestOrQuest. A Claimed goal is shown as cooldown with the normal animation flag
 * turned off.
 */
namespace Branevia.Pepe.Business.UI.Goals
{
    using Branevia.UI.Base;
    using UnityEngine;
    using Branevia.Messaging;
    using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
    using Branevia.Pepe.Common.MVVM;
    using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;

    public class GoalsHeaderViewModel : GoalsItemViewModel
    {
        public PropertyBinding<bool> InCooldown = new PropertyBinding<bool>();
        public PropertyBinding<bool> IsHeaderClaimable = new PropertyBinding<bool>();

        /// <summary>
        /// Claiming also counts, so the header keeps its claimable look while a claim is in
        /// progress.
        /// </summary>
        private bool _isHeaderClaimable => DailyGoalOrQuest != null && 
            (DailyGoalOrQuest.State == EGoalQuestState.Claimable || DailyGoalOrQuest.State == EGoalQuestState.Claiming);

        public override void OnShow()
        {
            // This event subscription and both listeners are removed in OnHide. Leaving one out
            // there keeps a hidden header refreshing.
            UIManager.Instance.OnBeforeViewStateChange += OnBeforeViewStateChange;
            MessageRouter.AddListener<DailyGoalsUpdatedMessage>(OnDailyGoalsUpdated);
            MessageRouter.AddListener<GoalOrQuestClaimCompletedMessage>(OnGoalOrQuestClaimCompletedMessage);
            RefreshHeader();
            base.OnShow();
        }

        public override void OnHide()
        {
            UIManager.Instance.OnBeforeViewStateChange -= OnBeforeViewStateChange;
            MessageRouter.RemoveListener<DailyGoalsUpdatedMessage>(OnDailyGoalsUpdated);
            MessageRouter.RemoveListener<GoalOrQuestClaimCompletedMessage>(OnGoalOrQuestClaimCompletedMessage);
            base.OnHide();
        }

        private void OnDailyGoalsUpdated(DailyGoalsUpdatedMessage obj)
        {
            RefreshHeader();
        }

        private void OnGoalOrQuestClaimCompletedMessage(GoalOrQuestClaimCompletedMessage obj)
        {
            RefreshHeader();
        }

        private void OnBeforeViewStateChange(string oldUIState, string newUIState, int layer, object context)
        {
            // Only a change into DAILY_GOALS refreshes the header; all other state changes are
            // ignored.
            if (newUIState == "DAILY_GOALS")
            {
                RefreshHeader();
            }
        }

        private void RefreshHeader()
        {
            // The data is assigned first so that the base refresh works on the current header
            // goal.
            SetGoalHeaderData();
            RefreshDailyQuestOrQuest();
        }

        private void SetGoalHeaderData()
        {
            var integrationFacade = Frictionless.ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            DailyGoalOrQuest = integrationFacade.HeaderDailyGoal;
        }

        protected override void FillBindings()
        {
            base.FillBindings();
            // Cooldown and claimable flags are recomputed after the base bindings have been
            // filled.
            SetCooldown();
            IsHeaderClaimable.Value = _isHeaderClaimable;
        }

        protected override void GoIdleAnimState()
        {
            SetIdleAnimState(_isHeaderClaimable);
        }

        public void OnEnterCooldownState(Animator parent, AnimatorStateInfo anim, int layer)
        {
            // Entering the cooldown animation state ends the claim transition with false.
            FinishClaimTransition(false);
        }

        protected override void ProcessAnimStateMachine()
        {
            base.ProcessAnimStateMachine();
            // Cooldown is re-evaluated after every base state-machine step, so a goal that became
            // Claimed switches the header into cooldown.
            SetCooldown();
        }

        private void SetCooldown()
        {
            if (DailyGoalOrQuest != null && DailyGoalOrQuest.State == EGoalQuestState.Claimed)
            {
                InCooldown.Value = true;
                NormalAnimParam.Value = false;
            }
            else
            {
                // When the goal is null or not Claimed, only InCooldown is cleared.
                // NormalAnimParam is left to the base logic.
                InCooldown.Value = false;
            }
        }
    }
}
