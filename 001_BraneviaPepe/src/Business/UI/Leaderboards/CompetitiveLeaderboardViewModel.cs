/*
 * Drives the competitive league panel of the leaderboards screen, turning league, ranking, reward
 * and payout data from the leaderboard facade into bindings for the view. SetData accepts a
 * CompetitiveLeaderboardInfoContext, which restores an already chosen league, or an
 * EventLeaderboardInfo, which starts from the league the facade resolves for a null id; any other
 * input hides the panel. Every navigation goes through LoadLeague, which clears the bindings and
 * requests ranking info. OnSelectRankingResponse then records the selected league, requests
 * rewards and the league asset, and fills the card through OnSelectLeagueResponse. Update counts
 * the payout timer down each frame, or re-reads it every three seconds during the claim period,
 * and OnHide clears the selection and disposes the palette loader.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Leaderboards
{
    public class CompetitiveLeaderboardViewModel : ViewModel
    {
        /// <summary>
        /// Only the InfoPopup value changes behaviour: it adds the header, the description and the
        /// full rewards list.
        /// </summary>
        [SerializeField]
        protected ELeaderboardViewModelType _viewModelType;

        /// <summary>
        /// Optional; every use is null-checked, so the panel still works without a competitors
        /// list.
        /// </summary>
        [SerializeField]
        private LeaderboardCompetitorsViewModel _competitorsViewModel;

        public PropertyBinding<LeaderboardPaletteSO> LeaderboardPallete;
        public PropertyBinding<Texture2D> Background;
        public PropertyBinding<bool> EnableUpButtonBinding;
        public PropertyBinding<bool> EnableDownButtonBinding;
        public PropertyBinding<bool> EnableTopLeagueButtonBinding;
        public PropertyBinding<bool> EnableMyLeagueButtonBinding;
        public PropertyBinding<bool> ShowButtonsBinding;
        public PropertyBinding<bool> IsLoadingBadgeData;
        public PropertyBinding<bool> IsLoadingRewards;
        public PropertyBinding<bool> IsLoadingLeagueAsset;
        /// <summary>
        /// Shown only when the real fill ratio is above 5%; see UpdateTrophyProgressBarFill.
        /// </summary>
        public PropertyBinding<bool> IsProgressBarFillVisible;
        public PropertyBinding<bool> ShowRankRangeLabel;
        public PropertyBinding<bool> ShowPromotionLabel;
        public PropertyBinding<bool> ShowRewardTimer;
        public PropertyBinding<bool> ShowRewardIsComming;
        public PropertyBinding<bool> IsSuperiorOrMyLeague;
        public PropertyBinding<bool> ShowRewardsBinding;
        public PropertyBinding<string> LeagueBannerName;
        public PropertyBinding<string> LeagueName;
        public PropertyBinding<string> LeagueNumber;
        public PropertyBinding<string> DescriptionText;
        public PropertyBinding<string> LeagueTitleLocalizationKey;
        public PropertyBinding<string> TrophyProgressionText;
        public PropertyBinding<string> NextPayoutTime;
        public PropertyBinding<string> NextLeagueName;
        public PropertyBinding<string> InfoHeaderText;
        /// <summary>
        /// Fill ratio from 0.05 to 1, never lower, so the bar always shows a sliver.
        /// </summary>
        public PropertyBinding<float> TrophyProgression;
        public PropertyBinding<int> LeagueMinTrophies;
        public PropertyBinding<bool> ShowCompetitiveLeaderboard;
        public PropertyBinding<IEnumerable<string>> LeagueStoreBadgeValue;
        public PropertyBinding<List<LeaderboardRewardItemContext>> RewardGroupsListBinding;
        /// <summary>
        /// The two move triggers and LeaguesListChangeTrigger are only ever set to true here, by
        /// UpdateCardAnimationDirection.
        /// </summary>
        public PropertyBinding<bool> MoveCardUpTrigger;
        public PropertyBinding<bool> MoveCardDownTrigger;
        public PropertyBinding<bool> LeaguesListChangeTrigger;

        /// <summary>
        /// Each {0} format below receives the selected or next league's LeagueNameLocalizationKey
        /// before it is localized.
        /// </summary>
        [Header("Localization Keys")]
        [SerializeField]
        private string _leagueBannerNameFormatLocKey = "leaderboard_banner_{0}";

        [SerializeField]
        private string _leagueBannerNumberFormatLocKey = "leaderboard_banner_number_{0}";

        [SerializeField]
        private string _leaguePanelFormatLocKey = "leaderboard_panel_{0}";

        /// <summary>
        /// Localized, then used as a format string whose {0} takes the localized top-bar text for
        /// the league.
        /// </summary>
        [SerializeField]
        private string _headerPayoutFormatLocKey = "leaderboard_panel_payout";

        [SerializeField]
        private string _headerPayoutRightFormatLocKey = "leaderboard_panel_top_bar_{0}";

        [SerializeField]
        private string _infoPanelDescriptionLocKey = "leaderboard_panel_description_competitive";

        [Header("Base - Rewards")]
        [SerializeField]
        private LeaderboardRewardsItemViewModel _rewardsItem;

        /// <summary>
        /// Optional transform moved 3 units up in local y each time a league card is filled.
        /// </summary>
        [SerializeField]
        private RectTransform _listToFix;

        /// <summary>
        /// May be null: LoadLeague(null) leaves the facade to pick the league, and the id is taken
        /// from the response afterwards.
        /// </summary>
        private string _selectedLeagueId;

        private bool _isPlayerLeagueSelected;

        private bool _isTopLeagueSelected;

        private bool _isCompetitive;

        private StoreFacade _storeFacade;

        private LeaderboardLeagueInfo _selectedLeaderboardInfo;

        private LeaderboardLeagueAssets _selectedLeagueAsset;

        /// <summary>
        /// Written only through the out parameter of GetPayoutTime in SetupRewardTimer.
        /// </summary>
        private bool _isOnClaimPeriod;

        /// <summary>
        /// Seconds left until payout, counted down in Update while _updateTimer is set.
        /// </summary>
        private double _payoutTimeTotalSeconds;

        /// <summary>
        /// Always the inverse of _isOnClaimPeriod after SetupRewardTimer; picks the countdown or
        /// the polling branch in Update.
        /// </summary>
        private bool _updateTimer;

        private const float _claimPeriodCheckTimeOut = 3f;

        /// <summary>
        /// Seconds since the last claim-period poll; reset each time a poll fires.
        /// </summary>
        private float _claimPeriodCheckInterval;

        private ELeaderboardsUIState _currentUIState;

        /// <summary>
        /// True when the facade had no leagues at SetData; the first filled card re-reads the
        /// payout timer and clears it.
        /// </summary>
        private bool _isLoadingLeagues;

        /// <summary>
        /// Lets OnShow know whether someone already supplied data; cleared in OnHide.
        /// </summary>
        private bool _wasDataSet;

        private LeaderboardFacade _leaderboardFacade;

        private LocalizationService _localizationService;

        /// <summary>
        /// Created lazily in SetData and disposed in OnHide, so each show cycle uses a new loader.
        /// </summary>
        private LeaderboardLeaguePalleteLoader _leaderboardPalleteLoader;

        public CompetitiveLeaderboardViewModel()
        {
        }

        /// <summary>
        /// Resolves its services on first use, then picks a branch by the runtime type of data.
        /// </summary>
        public override void SetData(object data)
        {
            // Recreated here because OnHide disposes the loader and sets it to null.
            if (_leaderboardPalleteLoader == null)
            {
                _leaderboardPalleteLoader = new LeaderboardLeaguePalleteLoader();
            }

            if (_leaderboardFacade == null)
            {
                _leaderboardFacade = ServiceFactory.Instance.Resolve<LeaderboardFacade>();
            }

            if (_localizationService == null)
            {
                _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            }

            base.SetData(data);

            // Restores a previous selection: the fields are copied and the card is filled at once,
            // with no ranking request.
            CompetitiveLeaderboardInfoContext competitiveLeaderboardInfoContext = data as CompetitiveLeaderboardInfoContext;
            _isCompetitive = competitiveLeaderboardInfoContext != null;
            if (_isCompetitive)
            {
                if (_competitorsViewModel != null)
                {
                    _competitorsViewModel.ClearState();
                }

                _wasDataSet = true;
                _isPlayerLeagueSelected = competitiveLeaderboardInfoContext.IsPlayerLeagueSelected;
                _isTopLeagueSelected = competitiveLeaderboardInfoContext.IsTopLeagueSelected;
                _selectedLeaderboardInfo = competitiveLeaderboardInfoContext.SelectedLeaderboardInfo;
                _selectedLeagueId = competitiveLeaderboardInfoContext.SelectedLeagueId;
                _currentUIState = competitiveLeaderboardInfoContext.CurrentLeaderboardsUIState;
                // Any league list still empty now makes the first filled card refresh the timer.
                _isLoadingLeagues = !_leaderboardFacade.HasLeagues();
                SetupRewardTimer();
                LoadLeaderboardAsset();
                // The competitors list was only cleared above; this branch does not call
                // ShowCompetitiveCompetitors.
                OnSelectLeagueResponse();

                return;
            }

            // Any EventLeaderboardInfo counts as data set, but only a competitive one loads a
            // league.
            EventLeaderboardInfo eventContext = data as EventLeaderboardInfo;
            _wasDataSet = eventContext != null;
            _isCompetitive = eventContext != null && eventContext.IsCompetitive;
            if (_isCompetitive)
            {
                if (_competitorsViewModel != null)
                {
                    _competitorsViewModel.ClearState();
                }

                _isLoadingLeagues = !_leaderboardFacade.HasLeagues();
                SetupRewardTimer();
                UpdateNotificationBadge();
                // The badge spinner appears only while no palette is bound yet; a palette from an
                // earlier league keeps it hidden.
                IsLoadingBadgeData.Value = LeaderboardPallete.Value == null;
                // A null id lets the facade choose the league; OnSelectRankingResponse fixes the
                // real id from the response index.
                LoadLeague(null);
            }

            // Covers a non-competitive event info as well as data of any other type, including
            // null.
            if (!_isCompetitive)
            {
                ShowCompetitiveLeaderboard.Value = false;
            }
        }

        /// <summary>
        /// Ignores anything but an EventLeaderboardInfo; otherwise hides the panel, then reloads
        /// the player's league when competitive.
        /// </summary>
        public override void ResetData(object data)
        {
            base.ResetData(data);

            EventLeaderboardInfo eventInfo = data as EventLeaderboardInfo;
            if (eventInfo == null)
            {
                return;
            }

            // Hidden first so a non-competitive event leaves the panel off; the competitive path
            // turns it back on when the card fills.
            ShowCompetitiveLeaderboard.Value = false;
            _isCompetitive = eventInfo.IsCompetitive;
            if (_isCompetitive)
            {
                if (_competitorsViewModel != null)
                {
                    _competitorsViewModel.ClearState();
                }

                SetupRewardTimer();
                LoadMyLeague();
            }
        }

        /// <summary>
        /// Fetches the competitive leaderboard itself when nothing was passed since the last hide.
        /// </summary>
        public override void OnShow()
        {
            base.OnShow();

            if (!_wasDataSet)
            {
                SetData(ServiceFactory.Instance.Resolve<EventLeaderboardFacade>().GetCompetitiveLeaderboard());
            }
        }

        /// <summary>
        /// Resets the selection so a later show starts from fresh data rather than the last league
        /// viewed.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();

            _wasDataSet = false;

            // After this, LoadLeaderboardAsset does nothing until SetData creates a new loader.
            if (_leaderboardPalleteLoader != null)
            {
                _leaderboardPalleteLoader.Dispose();
                _leaderboardPalleteLoader = null;
            }

            _isCompetitive = false;
            _selectedLeagueId = null;
            _isPlayerLeagueSelected = false;
            _isTopLeagueSelected = false;
            _selectedLeaderboardInfo = null;
            _selectedLeagueAsset = null;
            InfoHeaderText.Value = string.Empty;
        }

        /// <summary>
        /// Skips the asset load when the loader is gone; otherwise marks the asset as loading until
        /// OnLeagueAssetLoaded runs.
        /// </summary>
        private void LoadLeaderboardAsset()
        {
            if (_leaderboardPalleteLoader == null)
            {
                return;
            }

            IsLoadingLeagueAsset.Value = true;
            // Called on the type, passing the loader and the selected league info;
            // OnLeagueAssetLoaded gets the result.
            LeaderboardFacade.LoadLeaderboardLeagueAssets(_leaderboardPalleteLoader, _selectedLeaderboardInfo, OnLeagueAssetLoaded);
        }

        private void OnLeagueAssetLoaded(LeaderboardLeagueAssets loadedAsset, string id)
        {
            // If the object was deactivated while loading, the loader is disposed and no binding
            // is touched.
            if (!isActiveAndEnabled)
            {
                if (_leaderboardPalleteLoader != null)
                {
                    _leaderboardPalleteLoader.Dispose();
                }

                return;
            }

            IsLoadingLeagueAsset.Value = false;
            _selectedLeagueAsset = loadedAsset;
            SetupLeagueBadge(_selectedLeagueAsset);
        }

        /// <summary>
        /// Unity calls this once per frame; it does nothing while the panel is not competitive.
        /// </summary>
        [UsedImplicitly]
        public void Update()
        {
            if (!_isCompetitive)
            {
                return;
            }

            if (_updateTimer)
            {
                // Clamped at zero: with 0.5 s left and a 0.8 s frame the value becomes 0 and the
                // payout time is re-read from the facade.
                _payoutTimeTotalSeconds = Math.Max(0, _payoutTimeTotalSeconds - Time.deltaTime);
                if (_payoutTimeTotalSeconds <= 0)
                {
                    SetupRewardTimer();
                }

                // Displays whole seconds, truncating the fraction (e.g. 59.9 shows as 59).
                NextPayoutTime.Value = TimeFormat.FormatTime((int) _payoutTimeTotalSeconds, _localizationService);
            }
            else
            {
                // Polling branch: only acts while in the claim period, re-reading the payout every
                // 3 seconds so the countdown resumes once the period ends.
                _claimPeriodCheckInterval += Time.deltaTime;
                if (_isOnClaimPeriod && _claimPeriodCheckInterval >= _claimPeriodCheckTimeOut)
                {
                    _claimPeriodCheckInterval = 0;
                    SetupRewardTimer();
                }
            }
        }

        /// <summary>
        /// Common path for every league change: clear bindings, store the requested id, then
        /// request ranking info.
        /// </summary>
        private void LoadLeague(string leagueId)
        {
            OnBeforeSelectLeague();
            _selectedLeagueId = leagueId;
            // Provisional; OnSelectRankingResponse recomputes it from the league actually
            // returned.
            _isTopLeagueSelected = leagueId == _leaderboardFacade.GetTopLeague();
            _leaderboardFacade.GetLeagueRankInfo(_selectedLeagueId, OnSelectRankingResponse);
        }

        /// <summary>
        /// Puts the view into its loading state so values from the previous league are not shown
        /// while the request is pending.
        /// </summary>
        public void OnBeforeSelectLeague()
        {
            if (_competitorsViewModel != null)
            {
                _competitorsViewModel.OnBeforeSelectLeague();
            }

            if (_rewardsItem != null)
            {
                _rewardsItem.OnBeforeSelectLeague();
            }

            _selectedLeagueAsset = null;
            ShowRewardsBinding.Value = false;
            IsLoadingBadgeData.Value = true;
            ShowButtonsBinding.Value = false;
            ShowRewardTimer.Value = false;
            TrophyProgressionText.Value = string.Empty;
            LeagueName.Value = string.Empty;
            NextLeagueName.Value = string.Empty;
            TrophyProgression.Value = 0;
            IsLoadingRewards.Value = true;
            InfoHeaderText.Value = string.Empty;
        }

        /// <summary>
        /// Fills the card from _selectedLeaderboardInfo and the player's score; returns early with
        /// no league selected.
        /// </summary>
        private void OnSelectLeagueResponse()
        {
            if (_selectedLeaderboardInfo == null)
            {
                return;
            }

            if (_listToFix != null)
            {
                Vector3 newListPosition = _listToFix.localPosition;
                newListPosition.y = _listToFix.localPosition.y + 3f;
                _listToFix.localPosition = newListPosition;
            }

            ShowButtonsBinding.Value = true;
            ShowCompetitiveLeaderboard.Value = true;
            // Up and down are enabled only when a neighbouring league exists in that direction.
            EnableUpButtonBinding.Value = _selectedLeaderboardInfo.NextLeagueId != null;
            EnableDownButtonBinding.Value = _selectedLeaderboardInfo.PreviousLeagueId != null;
            EnableMyLeagueButtonBinding.Value = !_isPlayerLeagueSelected;
            EnableTopLeagueButtonBinding.Value = !_isTopLeagueSelected;

            LeaderboardCompetitorInfo playerInfo = _leaderboardFacade.CompetitorInfo;
            // The score falls back to 0 when the facade has no competitor info.
            int numTrophies = playerInfo != null ? playerInfo.Score : 0;

            LeagueBannerName.Value = _localizationService.Localize(string.Format(_leagueBannerNameFormatLocKey, _selectedLeaderboardInfo.LeagueNameLocalizationKey));
            LeagueNumber.Value = _localizationService.Localize(string.Format(_leagueBannerNumberFormatLocKey, _selectedLeaderboardInfo.LeagueNameLocalizationKey));
            LeagueTitleLocalizationKey.Value = _selectedLeaderboardInfo.LeagueNameLocalizationKey;

            // Only the info popup variant fills the header and description texts.
            if (_viewModelType == ELeaderboardViewModelType.InfoPopup)
            {
                string locKey = _localizationService.Localize(_headerPayoutFormatLocKey);
                InfoHeaderText.Value = string.Format(locKey, _localizationService.Localize(string.Format(_headerPayoutRightFormatLocKey, _selectedLeaderboardInfo.LeagueNameLocalizationKey)));
                DescriptionText.Value = _localizationService.Localize(_infoPanelDescriptionLocKey);
            }

            UpdateMyLeagueRewardClaimPeriodDisplay();

            // Chooses the card: the player's own league; a league whose minimum the player has not
            // exceeded (e.g. 120 trophies, minimum 200) is superior; otherwise (e.g. 500 vs 200)
            // inferior.
            if (_isPlayerLeagueSelected)
            {
                SetUpMyLeagueCard(_selectedLeaderboardInfo, numTrophies);
            }
            else if (numTrophies <= _selectedLeaderboardInfo.MinRankTrophies)
            {
                SetupSuperiorLeagueCard(_selectedLeaderboardInfo, numTrophies);
            }
            else
            {
                SetupInferiorLeagueCard(_selectedLeaderboardInfo);
            }

            UpdateRewardsList();

            // Done after the card is filled so the first successful league load also refreshes the
            // payout timer.
            if (_isLoadingLeagues)
            {
                SetupRewardTimer();
                _isLoadingLeagues = false;
            }
        }

        /// <summary>
        /// Timer and "reward is coming" are mutually exclusive, the latter only for the player's
        /// own league during the claim period.
        /// </summary>
        private void UpdateMyLeagueRewardClaimPeriodDisplay()
        {
            ShowRewardTimer.Value = !_isOnClaimPeriod;
            ShowRewardIsComming.Value = _isPlayerLeagueSelected && _isOnClaimPeriod && _isCompetitive;
            // Other cards set IsSuperiorOrMyLeague themselves in their setup methods.
            if (_isPlayerLeagueSelected)
            {
                IsSuperiorOrMyLeague.Value = !_isOnClaimPeriod && !_isTopLeagueSelected;
            }
        }

        /// <summary>
        /// Progress is measured against the next league's minimum, e.g. 150 trophies toward 300
        /// gives a 0.5 fill.
        /// </summary>
        private void SetUpMyLeagueCard(LeaderboardLeagueInfo leagueInfo, int numTrophies)
        {
            _currentUIState = ELeaderboardsUIState.MyLeague;
            ShowRankRangeLabel.Value = true;
            ShowPromotionLabel.Value = false;

            // In the top league there is no next league, so LeagueMinTrophies and the bar keep the
            // values OnBeforeSelectLeague left.
            bool isTopLeague = string.IsNullOrEmpty(leagueInfo.NextLeagueId);
            if (!isTopLeague)
            {
                LeagueMinTrophies.Value = _leaderboardFacade.GetLeague(leagueInfo.NextLeagueId).MinRankTrophies;
                UpdateTrophyProgressBarFill(numTrophies, LeagueMinTrophies.Value);
            }
        }

        /// <summary>
        /// Shows the range label once the player has been promoted to this league, the promotion
        /// label before that.
        /// </summary>
        private void SetupSuperiorLeagueCard(LeaderboardLeagueInfo leagueInfo, int numTrophies)
        {
            _currentUIState = ELeaderboardsUIState.SuperiorLeague;
            IsSuperiorOrMyLeague.Value = true;

            bool hasBeenPromoted = _leaderboardFacade.HasPlayerBeenPromotedTo(leagueInfo.LeagueId);
            ShowRankRangeLabel.Value = hasBeenPromoted;
            ShowPromotionLabel.Value = !hasBeenPromoted;
            LeagueMinTrophies.Value = leagueInfo.MinRankTrophies;
            UpdateTrophyProgressBarFill(numTrophies, leagueInfo.MinRankTrophies);
        }

        /// <summary>
        /// Sets no progress; the bar stays at the values cleared in OnBeforeSelectLeague.
        /// </summary>
        private void SetupInferiorLeagueCard(LeaderboardLeagueInfo leagueInfo)
        {
            _currentUIState = ELeaderboardsUIState.InferiorLeague;
            IsSuperiorOrMyLeague.Value = false;
            ShowRankRangeLabel.Value = true;
            ShowPromotionLabel.Value = false;
            LeagueMinTrophies.Value = leagueInfo.MinRankTrophies;
        }

        /// <summary>
        /// Entry point after each ranking request; updates state from the response, then starts
        /// rewards and asset loading and fills the card.
        /// </summary>
        private void OnSelectRankingResponse(LeaderboardRankingInfo response)
        {
            if (response == null)
            {
                Debug.LogWarningFormat(DebugLogHelper.FormatWithMethodCalls("LeaderboardRankingInfo is null for LeagueId '{0}'"), _selectedLeagueId);
                return;
            }

            // Ignored once the panel stopped being competitive, e.g. after OnHide or
            // HideCompetitiveLeaderboard while the request was pending.
            if ((_leaderboardFacade != null) && _isCompetitive)
            {
                _isPlayerLeagueSelected = response.IsCurrentPlayerLeague;
                // The league comes from the response index rather than the requested id, which
                // resolves the null-id request.
                _selectedLeaderboardInfo = _leaderboardFacade.GetLeagueByIndex(response.LeagueIndex);
                _selectedLeagueId = _selectedLeaderboardInfo.LeagueId;
                _isTopLeagueSelected = _selectedLeagueId == _leaderboardFacade.GetTopLeague();

                // Requested before the card is filled; OnSelectRewardsResponse reads the selection
                // fields set just above.
                _leaderboardFacade.GetRewards(_selectedLeaderboardInfo.LeagueId, OnSelectRewardsResponse);

                if (_competitorsViewModel != null)
                {
                    _competitorsViewModel.ShowCompetitiveCompetitors(response.Players);
                }

                LoadLeaderboardAsset();
                OnSelectLeagueResponse();

                // A changed trophy count sends another request for the player's league, which runs
                // this method again.
                if (_leaderboardFacade.IsTrophyAmountDirty)
                {
                    LoadMyLeague();
                }
            }
        }

        /// <summary>
        /// Reads the remaining payout time and the claim-period flag together, then selects
        /// countdown or polling mode for Update.
        /// </summary>
        private void SetupRewardTimer()
        {
            TimeSpan payoutTime = _leaderboardFacade.GetPayoutTime(out _isOnClaimPeriod);
            NextPayoutTime.Value = TimeFormat.FormatTime((int) payoutTime.TotalSeconds, _localizationService);
            _payoutTimeTotalSeconds = payoutTime.TotalSeconds;
            _updateTimer = !_isOnClaimPeriod;

            UpdateMyLeagueRewardClaimPeriodDisplay();
        }

        /// <summary>
        /// Applies the loaded palette and texts; skipped when the panel is no longer competitive.
        /// </summary>
        private void SetupLeagueBadge(LeaderboardLeagueAssets leagueAsset)
        {
            if ((_leaderboardFacade == null) || !_isCompetitive)
            {
                return;
            }

            LeaderboardPaletteSO palette = leagueAsset.Pallete;
            // With no palette the badge stops loading and the previous palette stays bound.
            if (palette == null)
            {
                Debug.LogErrorFormat("Could not load league palette from bundle");
                IsLoadingBadgeData.Value = false;
                return;
            }

            LeaderboardPallete.Value = palette;
            Background.Value = palette.BGTexture;
            // The key itself is bound, not a localized string.
            LeagueName.Value = _selectedLeaderboardInfo.LeagueNameLocalizationKey;

            // The player's league shows the next league's name; a superior league shows its own;
            // an inferior league shows none.
            if (_isPlayerLeagueSelected)
            {
                string nextLeagueId = _selectedLeaderboardInfo.NextLeagueId;
                LeaderboardLeagueInfo nextLeagueInfo = _leaderboardFacade.GetLeague(nextLeagueId);
                if (nextLeagueInfo != null)
                {
                    string nextLeagueLocKey = string.Format(_leaguePanelFormatLocKey, nextLeagueInfo.LeagueNameLocalizationKey);
                    NextLeagueName.Value = _localizationService.Localize(nextLeagueLocKey);
                }
            }
            else if (IsSuperiorOrMyLeague.Value)
            {
                string nextLeagueLocKey = string.Format(_leaguePanelFormatLocKey, _selectedLeaderboardInfo.LeagueNameLocalizationKey);
                NextLeagueName.Value = _localizationService.Localize(nextLeagueLocKey);
            }
            else
            {
                NextLeagueName.Value = string.Empty;
            }

            IsLoadingBadgeData.Value = false;
        }

        /// <summary>
        /// Mathf.Max returns a float, so the division is not integer division; a maximum of 0
        /// divides by kEpsilon and clamps to 1.
        /// </summary>
        private void UpdateTrophyProgressBarFill(int numTrophies, int maxTrophies)
        {
            float progressFillPercent = Mathf.Clamp01(numTrophies / Mathf.Max(Vector3.kEpsilon, maxTrophies));
            TrophyProgressionText.Value = string.Format("{0}/{1}", numTrophies, maxTrophies);

            // E.g. 10 of 300 trophies gives about 0.033: the fill is hidden and the bar value is
            // raised to 0.05.
            IsProgressBarFillVisible.Value = progressFillPercent > 0.05f;
            TrophyProgression.Value = Mathf.Max(progressFillPercent, 0.05f);
        }

        /// <summary>
        /// Shows the league store's notification count, or clears the badge when the store is not
        /// found.
        /// </summary>
        private void UpdateNotificationBadge()
        {
            if (_storeFacade == null)
            {
                _storeFacade = ServiceFactory.Instance.Resolve<StoreFacade>();
            }

            PlayerItemStore playerLeagueStore = _storeFacade.GetStoreByIdentifier(EStoreIdentifier.GenericStore5);
            if (playerLeagueStore == null)
            {
                LeagueStoreBadgeValue.Value = null;
                return;
            }

            // The count is passed with 3 to InGameNotificationUtils.Format to produce the badge
            // value.
            int numItemsInStore = NotificationBadgeManager.Instance.GetNotificationValue<StoreNotificationBadgeNode>(playerLeagueStore.PlayerItemId, false);
            LeagueStoreBadgeValue.Value = InGameNotificationUtils.Format(numItemsInStore, 3);
        }

        /// <summary>
        /// Chooses which reward the rewards item shows, then reveals the rewards area.
        /// </summary>
        private void OnSelectRewardsResponse(LeaderboardRewardsInfo response)
        {
            if ((_leaderboardFacade != null) && _isCompetitive)
            {
                if (_rewardsItem != null)
                {
                    // For a league the player has never reached, the first reward that is not a
                    // LeaderboardRewardsRange is shown; Find yields null when none exists.
                    if (!_isPlayerLeagueSelected && !_leaderboardFacade.HasPlayerBeenPromotedTo(_selectedLeagueId))
                    {
                        _rewardsItem.SetData(new LeaderboardRewardItemContext
                        {
                            IsPlayerLeagueSelected = _isPlayerLeagueSelected,
                            LeagueId = _selectedLeagueId,
                            Reward = response.Rewards.Find(item => !(item is LeaderboardRewardsRange))
                        });
                    }
                    else
                    {
                        // Keeps only range rewards, preserving their order.
                        List<LeaderboardRewardsRange> scheduledRewards = new List<LeaderboardRewardsRange>(response.Rewards.Count);
                        for (int i = 0; i < response.Rewards.Count; i++)
                        {
                            LeaderboardRewardsRange rewardsRange = response.Rewards[i] as LeaderboardRewardsRange;
                            if (rewardsRange != null)
                            {
                                scheduledRewards.Add(rewardsRange);
                            }
                        }

                        if (_isPlayerLeagueSelected)
                        {
                            SetupScheduledRewards(scheduledRewards);
                        }
                        else
                        {
                            SetupFirstRankingRewards(scheduledRewards);
                        }
                    }
                }

                // Shown even when no rewards item is assigned.
                ShowRewardsBinding.Value = true;
            }
        }

        /// <summary>
        /// Only the info popup variant requests the full reward list, separate from the request
        /// made in OnSelectRankingResponse.
        /// </summary>
        private void UpdateRewardsList()
        {
            if (_viewModelType == ELeaderboardViewModelType.InfoPopup)
            {
                IsLoadingRewards.Value = true;
                _leaderboardFacade.GetRewards(_selectedLeagueId, OnGetRewards);
            }
        }

        /// <summary>
        /// Wraps every reward, ranges included, with the current selection for the list view.
        /// </summary>
        private void OnGetRewards(LeaderboardRewardsInfo rewardsInfo)
        {
            List<LeaderboardRewardItemContext> rewardsList = new List<LeaderboardRewardItemContext>(rewardsInfo.Rewards.Count);
            for (int i = 0; i < rewardsInfo.Rewards.Count; i++)
            {
                rewardsList.Add(new LeaderboardRewardItemContext
                {
                    Reward = rewardsInfo.Rewards[i],
                    IsPlayerLeagueSelected = _isPlayerLeagueSelected,
                    LeagueId = _selectedLeagueId
                });
            }

            RewardGroupsListBinding.Value = rewardsList;
            IsLoadingRewards.Value = false;
        }

        /// <summary>
        /// Expects at least one range (index 0 on an empty list throws). Keeps the end with the
        /// lower TopPosition, e.g. first at 1 and last at 10 gives the first.
        /// </summary>
        private void SetupFirstRankingRewards(List<LeaderboardRewardsRange> scheduledRewards)
        {
            int lastIndex = scheduledRewards.Count - 1;
            LeaderboardRewardsRange firstReward = scheduledRewards[0];
            LeaderboardRewardsRange lastReward = scheduledRewards[lastIndex];
            LeaderboardRewardsRange promotionReward = firstReward.TopPosition < lastReward.TopPosition ? firstReward : lastReward;

            _rewardsItem.SetData(new LeaderboardRewardItemContext
            {
                Reward = promotionReward,
                IsPlayerLeagueSelected = _isPlayerLeagueSelected,
                LeagueId = _selectedLeagueId
            });
        }

        /// <summary>
        /// Shows the first range the facade says contains the player; without a match it logs and
        /// hides the rewards.
        /// </summary>
        private void SetupScheduledRewards(List<LeaderboardRewardsRange> scheduledRewards)
        {
            LeaderboardRewardsRange rewardsRange = null;
            for (int i = 0; i < scheduledRewards.Count; i++)
            {
                if (_leaderboardFacade.IsPlayerInsideRange(scheduledRewards[i], _isPlayerLeagueSelected))
                {
                    rewardsRange = scheduledRewards[i];
                    break;
                }
            }

            if (rewardsRange != null)
            {
                _rewardsItem.SetData(new LeaderboardRewardItemContext
                {
                    Reward = rewardsRange,
                    IsPlayerLeagueSelected = _isPlayerLeagueSelected,
                    LeagueId = _selectedLeagueId
                });
            }
            else
            {
                Debug.LogErrorFormat("Couldn't found a ScheduledReward for player position '{0}'!", _leaderboardFacade.CompetitorInfo.Position);
                ShowRewardsBinding.Value = false;
            }
        }

        /// <summary>
        /// Animates upward when leaving an inferior league, downward otherwise.
        /// </summary>
        public void LoadMyLeague()
        {
            UpdateCardAnimationDirection(_currentUIState == ELeaderboardsUIState.InferiorLeague);
            LoadLeague(_leaderboardFacade.PlayerLeagueId);
        }

        public void LoadNextLeague()
        {
            UpdateCardAnimationDirection(moveUpwards: true);
            // Only reachable while the up button is enabled, i.e. when NextLeagueId is set.
            LoadLeague(_selectedLeaderboardInfo.NextLeagueId);
        }

        public void LoadPreviousLeague()
        {
            UpdateCardAnimationDirection(moveUpwards: false);
            LoadLeague(_selectedLeaderboardInfo.PreviousLeagueId);
        }

        public void LoadTopLeague()
        {
            UpdateCardAnimationDirection(moveUpwards: true);
            LoadLeague(_leaderboardFacade.GetTopLeague());
        }

        /// <summary>
        /// Packs the current selection into a CompetitiveLeaderboardInfoContext, the type SetData's
        /// first branch restores from.
        /// </summary>
        public void OnInfoButtonClick()
        {
            CompetitiveLeaderboardInfoContext context = new CompetitiveLeaderboardInfoContext
            {
                IsPlayerLeagueSelected = _isPlayerLeagueSelected,
                IsTopLeagueSelected = _isTopLeagueSelected,
                SelectedLeaderboardInfo = _selectedLeaderboardInfo,
                SelectedLeagueId = _selectedLeagueId,
                CurrentLeaderboardsUIState = _currentUIState
            };

            Branevia.UI.Base.UIManager.Instance.ChangeState("LEADERBOARDS_INFO", context);
        }

        public void GoToBattle()
        {
            Branevia.UI.Base.UIManager.Instance.ChangeState("PRIZE_BATTLE");
        }

        public void GoToLeagueStore()
        {
            UIStateResolver uiStateResolver = ServiceFactory.Instance.Resolve<UIStateResolver>();
            uiStateResolver.GoToStore(EStoreIdentifier.GenericStore5);
        }

        public void CloseInfoPopup()
        {
            Branevia.UI.Base.UIManager.Instance.DisableLayer(1);
        }

        /// <summary>
        /// Always raises the list-change trigger plus exactly one direction trigger.
        /// </summary>
        private void UpdateCardAnimationDirection(bool moveUpwards)
        {
            LeaguesListChangeTrigger.Value = true;
            (moveUpwards ? MoveCardUpTrigger : MoveCardDownTrigger).Value = true;
        }

        /// <summary>
        /// Stops Update and makes pending ranking, reward and badge callbacks ignored until
        /// competitive data is set again.
        /// </summary>
        public void HideCompetitiveLeaderboard()
        {
            _isCompetitive = false;
            IsLoadingBadgeData.Value = false;
            ShowRewardsBinding.Value = true;
            ShowRewardIsComming.Value = false;
        }
    }
}
