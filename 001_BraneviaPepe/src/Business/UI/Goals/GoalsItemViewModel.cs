/*
 * Drives one card in a daily goal, quest or achievement list and the claim flow behind it. SetData
 * stores the item, and OnShow fills the text bindings and picks an idle animation state from the
 * item's state. Claim marks the item Claiming, plays Pressed and asks the facade to claim it; the
 * callback keeps the next quest and plays LoadNext. RefreshListOnInvisible later swaps that quest
 * in, and FinishAnimation re-enables the buttons, raises a finish message on the next frame and
 * may destroy the card. Go routes the item's ButtonLink to a UI state or a deep link, and OnHide
 * resets every binding.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Manager.DeepLink;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.source.Business.Gameplay.GameModes;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Goals
{
    public class GoalsItemViewModel : ViewModel
    {
        #region Constants
        
    	// Link keys
    	private const string _lastWheelViewed = "last_wheel_viewed";
    	private const string _matchmaking = "matchmaking";
    	private const string _cityBuilder = "city_builder";
    	private const string _characterCollection = "character_collection";
    	private const string _shopMenu = "shop_menu";
    	
    	/// <summary>
    	/// FillBindings uses the claim key while the item is Claimable or Claiming, and the go key
    	/// in every other state.
    	/// </summary>
    	private const string _claimTextLocKey = "ui_text_claim_button";
        private const string _goTextLocKey = "ui_text_actions_pop_up_go";
        #endregion

        #region Fields

        public PropertyBinding<string> Name;
        public PropertyBinding<string> GameItemName;
        public PropertyBinding<string> Description;
        public PropertyBinding<string> Rate;
        public PropertyBinding<bool> Claimed;
        public PropertyBinding<bool> Available;
        public PropertyBinding<string> ButtonText;
        public PropertyBinding<List<GIItemDropEntity>> RewardsList;
        public PropertyBinding<float> RateFloat;
        public PropertyBinding<bool> IsFinished;
        /// <summary>
        /// FillBindings sets this to 0 for a Claimed item and 1 otherwise; OnHide puts it back to
        /// 1.
        /// </summary>
        public PropertyBinding<float> AlphaCanvasGroup;
        
        /// <summary>
        /// Animator flags written by ProcessAnimStateMachine, except HasCardAnimParam. Several can
        /// be true at once, e.g. Pressed sets both ClaimableAnimParam and PressedAnimParam.
        /// </summary>
        public PropertyBinding<bool> PressedAnimParam;
        public PropertyBinding<bool> LoadNextAnimParam;
        public PropertyBinding<bool> ClaimableAnimParam;
        public PropertyBinding<bool> NormalAnimParam;
        public PropertyBinding<bool> HasCardAnimParam;
        #endregion

        #region Serialized_Fields

        /// <summary>
        /// The item on the card. SetData sets it, RefreshListOnInvisible replaces it with
        /// _nextQuest, and OnHide clears it.
        /// </summary>
        [SerializeField] 
		protected DailyGoalOrQuestInfo DailyGoalOrQuest;

        /// <summary>
        /// GoIdleAnimState reads this so that a running Pressed animation is not overwritten by an
        /// idle state.
        /// </summary>
        private GoalQuestAnimState _currentAnimState;
        /// <summary>
        /// Filled by the claim callback and held until RefreshListOnInvisible, so the card changes
        /// content only after the LoadNext animation; cleared on show and hide.
        /// </summary>
        private DailyGoalOrQuestInfo _nextQuest;
        /// <summary>
        /// Resolved on the first FillBindings and reused after that.
        /// </summary>
        private RewardInjection _rewardInjection;
        #endregion

        protected bool _isAtAchievementsUIState
        {
            get { return UIManagerUtils.IsAtUIState("ACHIEVEMENTS"); }
        }
        
        protected bool _isAtEventQuestsUIState
        {
            get { return UIManagerUtils.IsAtUIState("EVENT_QUESTS"); }
        }
        
        protected bool _isAtDailyGoalsUIState
        {
            get { return UIManagerUtils.IsAtUIState("DAILY_GOALS"); }
        }

        /// <summary>
        /// OnShow and FillBindings return early while this is true, leaving the bindings as they
        /// were.
        /// </summary>
        private bool IsInvalidGoalOrQuest
        {
            get { return !DailyGoalOrQuestInfo.IsValidDailyGoalOrQuest(DailyGoalOrQuest); }
        }

        /// <summary>
        /// The as cast leaves DailyGoalOrQuest null when data is not a DailyGoalOrQuestInfo.
        /// </summary>
        public override void SetData(object data)
        {
            DailyGoalOrQuest = data as DailyGoalOrQuestInfo;
            RefreshHasCardAnimParam();
        }

        public override void OnShow()
        {
            base.OnShow();

            if (IsInvalidGoalOrQuest)
                return;

            // Drops any next quest left from earlier, so the card shows the item it was given.
            _nextQuest = null;
            RefreshDailyQuestOrQuest();
            // A claim disables both buttons; they are enabled again here in case the card was
            // hidden mid-claim.
            EnableClaimAndGoButtons();
        }

        public override void OnHide()
        {
            base.OnHide();
            
            if (DailyGoalOrQuest != null && DailyGoalOrQuest.State == EGoalQuestState.Claiming)
            {
                // safety, if close UI or something that this goal disapears, que it again as claimable
                DailyGoalOrQuest.State = EGoalQuestState.Claimable;
            }
            
            // reset data, so if the UI is disabled, the texts will be empty and not wrong
            Name.Value = string.Empty;
            GameItemName.Value = string.Empty;
            Description.Value = string.Empty;
            Rate.Value = string.Empty;
            ButtonText.Value = string.Empty;
            RateFloat.Value = 0;
            IsFinished.Value = false;
            AlphaCanvasGroup.Value = 1;
            PressedAnimParam.Value = false;
            LoadNextAnimParam.Value = false;
            ClaimableAnimParam.Value = false;
            NormalAnimParam.Value = false;
            HasCardAnimParam.Value = false;
            DailyGoalOrQuest = null;
            _currentAnimState = GoalQuestAnimState.Normal;
            _nextQuest = null;
        }

        protected virtual void FillBindings()
        {
            if (IsInvalidGoalOrQuest)
                return;

            LocalizationService locService = ServiceFactory.Instance.Resolve<LocalizationService>();
            string titleText = DailyGoalOrQuest.TitleText;
            string description = DailyGoalOrQuest.Description;
            // Claiming counts as needing a claim, so the button keeps the claim text while the
            // request is in flight.
            bool needToClaim = DailyGoalOrQuest.State == EGoalQuestState.Claimable || DailyGoalOrQuest.State == EGoalQuestState.Claiming;

            string goButtonText = locService.Localize(needToClaim ? _claimTextLocKey : _goTextLocKey);
            // The current progress is clamped to the target. For example, progress 12 of 10 shows
            // "10/10".
            long currentProgress = Math.Min(DailyGoalOrQuest.CurrentProgress, DailyGoalOrQuest.TotalProgress);
            long totalProgress = DailyGoalOrQuest.TotalProgress;
            string rateText = $"{currentProgress}/{totalProgress}";
            if (_rewardInjection == null)
            {
                _rewardInjection = ServiceFactory.Instance.Resolve<RewardInjection>();
            }
            // The rewards shown come from the injection service, built from RewardReference and
            // the item's base Rewards.
            RewardsList.Value = _rewardInjection.GetUpdatedRewards(DailyGoalOrQuest.RewardReference, DailyGoalOrQuest.Rewards);

            GameItemName.Value = DailyGoalOrQuest.ItemName;
            // Title and description are format strings that receive the target as {0}; for
            // example, "Win {0} matches" with a total of 5 becomes "Win 5 matches".
            Name.Value = string.Format(titleText, totalProgress);
            Description.Value = string.Format(description, totalProgress);
            ButtonText.Value = goButtonText;
            Rate.Value = rateText;
            RateFloat.Value = DailyGoalOrQuest.RateProgress;

            bool alreadyClaimed = DailyGoalOrQuest.State == EGoalQuestState.Claimed;
            IsFinished.Value = alreadyClaimed;
            // A claimed card stays in the layout but is fully transparent.
            AlphaCanvasGroup.Value = alreadyClaimed ? 0 : 1;
        }

        /// <summary>
        /// Once the tutorial is completed, a claim goes ahead only if both the data is Claimable
        /// and the animator shows claimable; otherwise the card is rebound and nothing is sent.
        /// During the tutorial both checks are skipped.
        /// </summary>
        public void Claim()
        {
            TutorialFacade tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();

            if (tutorialFacade.IsTutorialCompleted())
            {
                if (DailyGoalOrQuest.State != EGoalQuestState.Claimable || !ClaimableAnimParam.Value)
                {
                    // dirty fix: guarantee a refresh of the GoalOrQuest status & layout (in the case of desynchronism by the animator)
                    RefreshDailyQuestOrQuest();
                    return;
                }
            }

            DisableClaimAndGoButtons();
            // Claiming marks the request as in flight; OnHide turns it back to Claimable if the
            // card goes away before the transition ends.
            DailyGoalOrQuest.State = EGoalQuestState.Claiming;
            
            // Pressed stays until the callback moves the card to LoadNext, because GoIdleAnimState
            // ignores calls while Pressed.
            SetAnimState(GoalQuestAnimState.Pressed);
            DoClaimRequest();
        }

        private void DoClaimRequest()
        {
            DailyGoalsAndQuestsFacade dailyGoalsAndQuestsFacade = ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            dailyGoalsAndQuestsFacade.Claim(DailyGoalOrQuest, Claim_Callback);
        }

        /// <summary>
        /// The next quest is stored rather than shown; RefreshListOnInvisible does nothing with a
        /// null value, so the card keeps its item.
        /// </summary>
        private void Claim_Callback(DailyGoalOrQuestInfo nextQuest)
        {
            _nextQuest = nextQuest;

            SetAnimState(GoalQuestAnimState.LoadNext);
        }

        /// <summary>
        /// Once the tutorial is completed, navigation happens only for an Available item; any other
        /// state just rebinds the card.
        /// </summary>
        public void Go()
        {
            var tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            if ( tutorialFacade.IsTutorialCompleted() &&
                 DailyGoalOrQuest.State != EGoalQuestState.Available)
            {
                // dirty fix: guarantee a refresh of the GoalOrQuest status & layout (in the case of desynchronism by the animator)
                RefreshDailyQuestOrQuest();
                return;
            }

            switch(DailyGoalOrQuest.ButtonLink)
            {
                case _characterCollection:
                    UIManager.Instance.ChangeState("COLLECTION");
                    break;
                case _cityBuilder:
                    UIManagerUtils.WaitAllRegionsLoadAndGoToCityBuilder();
                    break;
                case _matchmaking:
                    // The matchmaking link opens game modes with the Fixed campaign group flag as
                    // the state argument.
                    UIManager.Instance.ChangeState("GAME_MODES", CampaignsProvider.ECampaignGroupFlags.Fixed);
                    break;
                case _lastWheelViewed:
                    UIManager.Instance.ChangeState("GACHA");
                    break;
				case _shopMenu:
                    UIManager.Instance.ChangeState("SHOP_GENERIC");
                    break;
                default:
                {
                    if (!string.IsNullOrEmpty(DailyGoalOrQuest.ButtonLink))
                    {
                        DeepLinkManager.Instance.OpenInternalLink(DailyGoalOrQuest.ButtonLink);
                    }
                    else
                    {
                        UIManager.Instance.ChangeState("HOME");
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The base version ignores questInfo and returns true only on the achievements screen;
        /// subclasses can override it.
        /// </summary>
        protected virtual bool CanShowNextQuest(DailyGoalOrQuestInfo questInfo)
        {
            return _isAtAchievementsUIState;
        }

        private void RefreshHasCardAnimParam()
        {
            // With the base CanShowNextQuest, this is true on the achievements screen whether or
            // not a next quest is pending.
            HasCardAnimParam.Value = CanShowNextQuest(_nextQuest);
        }

        #region AnimStateMachine

        private enum GoalQuestAnimState
        {
            Normal = 0,     // claim gray / go blue
            Claimable,      // claim blue / go disabled
            Pressed,        // claim pressed animation (to disabled already claimed state)
            LoadNext,       // loading next card animation (from claimed state to normal or claimable)
        }

        private void SetAnimState(GoalQuestAnimState animState)
        {
            _currentAnimState = animState;
            ProcessAnimStateMachine();
        }

        /// <summary>
        /// The idle state comes from the data: Claimable maps to the Claimable animation, and every
        /// other item state maps to Normal.
        /// </summary>
        protected virtual void GoIdleAnimState()
        {
            if (_currentAnimState == GoalQuestAnimState.Pressed) return;

            SetIdleAnimState(DailyGoalOrQuest.State == EGoalQuestState.Claimable);
        }

        protected void SetIdleAnimState(bool canClaim)
        {
            SetAnimState(canClaim ? GoalQuestAnimState.Claimable : GoalQuestAnimState.Normal);
        }

        /// <summary>
        /// All four flags are cleared first, so only the set belonging to the current state is left
        /// true; HasCardAnimParam is not touched.
        /// </summary>
        protected virtual void ProcessAnimStateMachine()
        {
            NormalAnimParam.Value = false;
            ClaimableAnimParam.Value = false;
            PressedAnimParam.Value = false;
            LoadNextAnimParam.Value = false;

            switch(_currentAnimState)
            {
                case GoalQuestAnimState.Normal:
                    {
                        NormalAnimParam.Value = true;
                    }
                    break;
                case GoalQuestAnimState.Claimable:
                    {
                        ClaimableAnimParam.Value = true;
                    }
                    break;
                case GoalQuestAnimState.Pressed:
                    {
                        ClaimableAnimParam.Value = true;
                        PressedAnimParam.Value = true;
                    }
                    break;
                case GoalQuestAnimState.LoadNext:
                    {
                        ClaimableAnimParam.Value = true;
                        LoadNextAnimParam.Value = true;
                    }
                    break;
                default:
                    Debug.LogErrorFormat("Invalid GoalQuestAnimState = {0}", _currentAnimState);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Refreshes HasCardAnimParam, then, if a claim returned a next quest, makes it the card's
        /// item and rebinds text and idle animation. With no pending quest, only the flag changes.
        /// </summary>
        public void RefreshListOnInvisible()
        {
            RefreshHasCardAnimParam();
            if (_nextQuest == null) return;

            DailyGoalOrQuest = _nextQuest;
            _nextQuest = null;
            RefreshDailyQuestOrQuest();
        }

        /// <summary>
        /// On the event quests screen, the card is destroyed unless its item is Available or
        /// Claimable (or null). On the daily goals screen it is always destroyed, and on any other
        /// screen it is kept.
        /// </summary>
        public void FinishAnimation()
        {
            bool destroyDailyQuestGameObject = false;

            if (_isAtEventQuestsUIState)
            {
                destroyDailyQuestGameObject = DailyGoalOrQuest != null &&
                                              DailyGoalOrQuest.State != EGoalQuestState.Available &&
                                              !(DailyGoalOrQuest.State == EGoalQuestState.Claimable);
            }
            else if (_isAtDailyGoalsUIState)
            {
                destroyDailyQuestGameObject = true;
            }

            FinishClaimTransition(destroyDailyQuestGameObject);
        }

        /// <summary>
        /// The finish message goes out on the next frame; GoalsViewModel listens for it and reloads
        /// the lists. Destroy also happens on the following frame.
        /// </summary>
        protected void FinishClaimTransition(bool destroyDailyQuestGameObject)
        {
            EnableClaimAndGoButtons();

            EventProxy.InvokeNextFrame(() => 
            {
                MessageRouter.RaiseMessage(new ClaimGoalOrAchivementFinishTransitionMessage());
            });
            
            if (destroyDailyQuestGameObject)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Claimed and Available are bound to the claim and go buttons; false and true re-enable
        /// them, and DisableClaimAndGoButtons flips both.
        /// </summary>
        private void EnableClaimAndGoButtons()
        {
            Claimed.Value = false;
            Available.Value = true;
        }

        private void DisableClaimAndGoButtons()
        {
            Claimed.Value = true;
            Available.Value = false;
        }

        /// <summary>
        /// Bindings come first so that GoIdleAnimState reads the item's current state.
        /// </summary>
        protected void RefreshDailyQuestOrQuest()
        {
            FillBindings();
            GoIdleAnimState();
        }
    }

    /// <summary>
    /// Empty message raised by FinishClaimTransition and handled by GoalsViewModel.
    /// </summary>
    public class ClaimGoalOrAchivementFinishTransitionMessage
    {
    }
}
