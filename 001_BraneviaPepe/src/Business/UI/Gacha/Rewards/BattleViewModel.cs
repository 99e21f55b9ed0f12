/*
 * Shows the list of matchmaking opponents. OnShow subscribes to the facade's target updates and
 * starts a search. OnMatchResult fills the list or shows the no-opponent text, and schedules a
 * single automatic search when the result expires. SearchOpponent asks the facade for refreshed
 * matches instead of a new search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha.Rewards
{
    public class BattleViewModel : ViewModel
    {
        private MatchMakingFacade _matchmakingFacade;
        private LocalizationService _localeService;

        public PropertyBinding<bool> IsSearching;
        public PropertyBinding<bool> NoOpponentFound;
        public PropertyBinding<string> ActionText;
        public PropertyBinding<bool> RefreshButtonInteractive;
        public PropertyBinding<int> RemainingCompetitivePlayRefreshes;
        public PropertyBinding<List<MatchmakingEntry>> BankList;
        public PropertyBinding<string> TextPrizeBattleTitle;
        
        private bool _autoRefresh;
        /// <summary>
        /// Expiry time of the current result, in Time.unscaledTime seconds.
        /// </summary>
        private float _nextUpdateTime;
        private GlobalTimeFacade _globalTime;

        public override void OnShow()
        {
            if (_matchmakingFacade == null)
            {
                _matchmakingFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
                _localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
                _globalTime = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
            }

            base.OnShow();
            _matchmakingFacade.MatchmakingTargetUpdate += OnMatchResult;
            // The refresh button stays disabled until the first result sets its count.
            UpdateRefreshButton(0);
            UpdateOpponentData(false);
        }

        public override void OnHide()
        {
            _matchmakingFacade.MatchmakingTargetUpdate -= OnMatchResult;
            BankList.Value = null;
            _autoRefresh = false;
            base.OnHide();
        }

        private void UpdateRefreshButton(int numRefreshes)
        {
            RemainingCompetitivePlayRefreshes.Value = numRefreshes;
            RefreshButtonInteractive.Value = numRefreshes > 0;
        }

        private void OnMatchResult(MatchmakingSearchResult data)
        {
            IsSearching.Value = false;

            // A null result and an empty list are treated the same.
            if (data == null || data.EntryList == null || data.EntryList.Count <= 0)
            {
                NoOpponentFound.Value = true;
                ActionText.Value = _localeService.Localize("battle_target_selection_no_opponents");
                // The title receives a key, not localized text.
                TextPrizeBattleTitle.Value = "battle_target_selection_no_opponents_line";
                return;
            }

            // The division by 1000 treats these values as milliseconds; for example, 30000
            // remaining gives an update 30 s from now. Zero or less disables auto refresh.
            var remainingTime = data.Expiration - _globalTime.ServerTime();
            _autoRefresh = remainingTime > 0;
            _nextUpdateTime = Time.unscaledTime + remainingTime / 1000f;

            BankList.Value = data.EntryList;
            ActionText.Value = string.Empty;
            TextPrizeBattleTitle.Value = "battle_target_selection_battle_line";
            // For example, a maximum of 5 minus a RefreseshesRemaining value of 2 gives 3, and the
            // button is interactive when the result is above 0.
            UpdateRefreshButton(_matchmakingFacade.BattleConfig.MaximumRefreshesBeforeBattle -
                                data.RefreseshesRemaining);
        }

        // Update is called once per frame
        private void Update()
        {
            // Each search clears _autoRefresh, so this fires at most once per result.
            if (!_autoRefresh)
            {
                return;
            }

            var time = Time.unscaledTime;
            if (time < _nextUpdateTime)
            {
                return;
            }

            UpdateOpponentData(false);
        }

        public void SearchOpponent()
        {
            RefreshButtonInteractive.Value = false;
            BankList.Value = new List<MatchmakingEntry>();

            UpdateOpponentData(true);
        }

        /// <summary>
        /// True refreshes the current matches and false starts a new search. Either way the list
        /// and auto refresh are cleared until OnMatchResult runs.
        /// </summary>
        private void UpdateOpponentData(bool refreshOpponent)
        {
            if (refreshOpponent)
            {
                _matchmakingFacade.RefreshMatches();
            }
            else
            {
                _matchmakingFacade.SearchMatch();
            }

            NoOpponentFound.Value = false;

            IsSearching.Value = true;
            ActionText.Value = _localeService.Localize("battle_target_selection_searching");
            TextPrizeBattleTitle.Value = "battle_Target_selection_searching_line";

            BankList.Value = null;
            _autoRefresh = false;
        }
    }
}
