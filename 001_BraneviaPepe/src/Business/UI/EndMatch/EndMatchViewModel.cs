/*
 * Binds the end-of-match screen to the data held by EndMatchService. SetData supplies the campaign
 * stage, and null means a competitive match. On the first show OnShow asks EndMatchFacade to start
 * the end match and waits for the service's reply event; if an end match is already in progress,
 * it fills the bindings straight away from stored values. SetEndMatchValueBindings turns the
 * stars, trophies, reward-limit state and rewards into bindings, passing campaign rewards through
 * RewardInjection. The view's animation callbacks set the trophy and crate flags, ShowButtons
 * switches the UI state by mode, and OnHide unsubscribes and clears every binding.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.EndMatch
{
    /// <summary>
    /// The camera behaviour is fetched in Start and plays the crate reveal in StartCrateAnimation.
    /// </summary>
    [RequireComponent(typeof(EndMatchCameraBehaviour))]
    public class EndMatchViewModel : ViewModel
    {
        public PropertyBinding<bool> IsCampaign;
        public PropertyBinding<bool> IsCompetitive;
        public PropertyBinding<bool> IsVictory;
        public PropertyBinding<bool> Star1; //Also used in competitive
        public PropertyBinding<bool> Star2;
        public PropertyBinding<bool> Star3;
        public PropertyBinding<bool> HasRewards;
        public PropertyBinding<List<GIItemDropEntity>> Rewards;
        public PropertyBinding<bool> HasTrophyUpdate;
        public PropertyBinding<int> Trophies;
        public PropertyBinding<bool> WonCrate;
        public PropertyBinding<bool> RewardLimitReached;
        public PropertyBinding<string> RewardLimitRefreshTime;

        /// <summary>
        /// Set true only when the service reply arrives while this component is active.
        /// </summary>
        public PropertyBinding<bool> ResponseReceived;
        public PropertyBinding<bool> TrophyShowEnded;
        public PropertyBinding<bool> CrateShowEnded;
        public PropertyBinding<bool> CrateShowStarted;
        public PropertyBinding<bool> OnEndMatchBinding;

        private EndMatchCameraBehaviour _cameraBehaviour;
        /// <summary>
        /// Set only on the competitive path; OnTrophyAnimationFinished ignores calls unless it is
        /// set, then clears it, so TrophyShowEnded is set once for each set.
        /// </summary>
        private bool _waitingTrophies;
        /// <summary>
        /// Reset clears this on hide, so SetData must supply the stage again before each show.
        /// </summary>
        private StageInfo _stage;
        private RewardInjection _rewardInjection;
        private BattleModeFacade _battleModeFacade;

        public EndMatchViewModel()
        {
        }

        void Start()
        {
            _cameraBehaviour = GetComponent<EndMatchCameraBehaviour>();
        }

        public override void SetData(object data)
        {
            base.SetData(data);
            // The "as" cast yields null for any data that is not a StageInfo, and that null
            // selects competitive mode.
            _stage = data as StageInfo;
        }

        public override void OnShow()
        {
            var endMatchFacade = ServiceFactory.Instance.Resolve<EndMatchFacade>();
            // When already in an end match, the stored values are bound immediately and neither
            // StartEndMatch nor base.OnShow runs; ResponseReceived stays false on this path.
            if (endMatchFacade.IsOnEndMatch)
            {
                OnEndMatchBinding.Value = true;
                ServiceFactory.Instance.Resolve<EndMatchService>().OnEndMatchRequestResponseReceived += OnEndMatchRequestSuccess;
                IsCampaign.Value = _stage != null;
                IsCompetitive.Value = _stage == null;
                IsVictory.Value = ServiceFactory.Instance.Resolve<EndMatchService>().IsVictory;
                SetEndMatchValueBindings();
            }
            else
            {
                // On the first show, bindings other than mode and victory wait for
                // OnEndMatchRequestSuccess.
                endMatchFacade.StartEndMatch();
                base.OnShow();
                var endMatchService = ServiceFactory.Instance.Resolve<EndMatchService>();
                // Subscribed on every show; OnHide removes it.
                endMatchService.OnEndMatchRequestResponseReceived += OnEndMatchRequestSuccess;

                IsCampaign.Value = _stage != null;
                IsCompetitive.Value = _stage == null;
                IsVictory.Value = ServiceFactory.Instance.Resolve<EndMatchService>().IsVictory;
            }
        }

        /// <summary>
        /// Returns every binding and the stage to defaults so the next show starts blank; Rewards
        /// gets a fresh empty list rather than null.
        /// </summary>
        private void Reset()
        {
            _stage = null;
            IsCampaign.Value = false;
            IsCompetitive.Value = false;
            IsVictory.Value = false;
            Star1.Value = false;
            Star2.Value = false;
            Star3.Value = false;
            HasRewards.Value = false;
            RewardLimitReached.Value = false;
            Rewards.Value = new List<GIItemDropEntity>();
            HasTrophyUpdate.Value = false;
            Trophies.Value = 0;
            WonCrate.Value = false;
            ResponseReceived.Value = false;
            TrophyShowEnded.Value = false;
            CrateShowStarted.Value = false;
            CrateShowEnded.Value = false;
            OnEndMatchBinding.Value = false;
        }

        public override void OnHide()
        {
            // Unsubscribes before Reset so a late reply cannot refill the bindings that Reset just
            // cleared.
            ServiceFactory.Instance.Resolve<EndMatchService>().OnEndMatchRequestResponseReceived -= OnEndMatchRequestSuccess;
            Reset();
            base.OnHide();
        }

        private void OnEndMatchRequestSuccess()
        {
            // A reply that arrives while the screen is hidden or disabled is dropped.
            if (!isActiveAndEnabled)
                return;

            ResponseReceived.Value = true;
            SetEndMatchValueBindings();
        }

        private void SetEndMatchValueBindings()
        {
            var endMatchService = ServiceFactory.Instance.Resolve<EndMatchService>();
            // Example: Stars = 2 sets Star1 and Star2 true and Star3 false; 0 leaves all three
            // false.
            Star1.Value = endMatchService.Stars >= 1;
            Star2.Value = endMatchService.Stars >= 2;
            Star3.Value = endMatchService.Stars >= 3;
            if (_stage == null)
            {
                var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
                HasTrophyUpdate.Value = true;
                _waitingTrophies = true;
                Trophies.Value = endMatchService.Trophies;
                WonCrate.Value = endMatchService.WonCrate;
                // Needs both the competitive flag and the service's reward limit.
                RewardLimitReached.Value = IsCompetitive.Value && endMatchService.AtRewardLimit;

                long serverTime = ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime();
                long timeResetEpoch = endMatchService.NextRewardReset;
                // Example: a reset at 1,000,000 with a server time of 940,000 leaves 60,000, which
                // becomes 60 after the int cast and the division by 1000.
                long timeUntilReset = timeResetEpoch - serverTime;

                string formattedTime = TimeFormat.FormatTime((int)timeUntilReset / 1000, localizationService);
                RewardLimitRefreshTime.Value = formattedTime;
                
                // In competitive matches rewards are hidden once the limit is reached, even if the
                // list has items.
                HasRewards.Value = endMatchService.Rewards != null && endMatchService.Rewards.Count > 0 && !endMatchService.AtRewardLimit;
            }
            else
            {
                HasRewards.Value = endMatchService.Rewards != null && endMatchService.Rewards.Count > 0;
            }

            if (HasRewards.Value)
            {
                // With a selected raid target, the server's rewards are used unchanged and
                // injection is skipped.
                Core.PepePlatform.Model.MatchmakingEntry raidTarget = ServiceFactory.Instance.Resolve<MatchMakingFacade>().SelectedRaidTarget;
                if (raidTarget != null)
                {
                    Rewards.Value = endMatchService.Rewards;
                    return;
                }

                if (_rewardInjection == null)
                    _rewardInjection = ServiceFactory.Instance.Resolve<RewardInjection>();

                if (_battleModeFacade == null)
                    _battleModeFacade = ServiceFactory.Instance.Resolve<BattleModeFacade>();

                // Rewards are looked up by the last stage's hash reference first; the lookup needs
                // both a non-empty reference and an Act.
                string hashRef = _battleModeFacade.LastStage.GetRewardHashReference();
                bool rewardInjected = false;

                if (!string.IsNullOrEmpty(hashRef) && _battleModeFacade.LastStage.Act != null)
                {
                    var rewardInfoList = _battleModeFacade.LastStage.Act.GetRewardsByHashId(hashRef);
                    if (rewardInfoList != null && !string.IsNullOrEmpty(rewardInfoList.RewardId))
                    {
                        Rewards.Value = _rewardInjection.GetUpdatedRewards(rewardInfoList.RewardId, endMatchService.Rewards);
                        // The injection counts as done only if it produced a non-empty list;
                        // otherwise the fallback below runs.
                        rewardInjected = Rewards.Value != null && Rewards.Value.Count > 0;
                    }
                }

                if (!rewardInjected)
                {
                    // The fallback uses the stage's plain reward reference, and its result is kept
                    // even if it is empty.
                    string rewardRef = _battleModeFacade.LastStage.GetRewardReference();
                    Rewards.Value = _rewardInjection.GetUpdatedRewards(rewardRef, endMatchService.Rewards);
                }
            }
        }

        /// <summary>
        /// Ignored while inactive, or when no trophy update is pending.
        /// </summary>
        public void OnTrophyAnimationFinished()
        {
            if (!isActiveAndEnabled || !_waitingTrophies)
                return;

            TrophyShowEnded.Value = true;
            _waitingTrophies = false;
        }

        public void StartCrateAnimation()
        {
            // The camera calls OnCrateAnimationFinished when the reveal ends; Start must have run
            // first so that _cameraBehaviour is set.
            _cameraBehaviour.StartShowCrate(OnCrateAnimationFinished);
            CrateShowStarted.Value = true;
        }

        public void OnCrateAnimationFinished()
        {
            if (!isActiveAndEnabled)
                return;

            CrateShowEnded.Value = true;
        }

        public void ShowButtons()
        {
            string state;
            if (_stage != null)
            {
                // Challenge chapters go to the daily-challenge state and other stages to the
                // campaign state; with no stage the state is competitive. The stage is passed on
                // as state data.
                state = _stage.Act.Chapter.IsChallenge ? "END_MATCH_DAILY_CHALLENGES" : "END_MATCH_CAMPAIGN";
            }
            else
            {
                state = "END_MATCH_COMPETITIVE";
            }

            UIManager.Instance.ChangeState(state, false, _stage);
        }

    }
}
