/*
 * Drives the competitor panel of a league leaderboard. A caller runs ClearState first, which
 * resolves the localization service the later calls need, and runs OnBeforeSelectLeague before
 * switching leagues. It then passes a ranked player list to ShowCompetitiveCompetitors or
 * ShowEventLeaderboardCompetitors. Both pick the description texts, decide whether the list
 * belongs to a first tier, and pass it to UpdatePlayersList, which fills the podium slots and the
 * list below them. IsLoading is raised at once and cleared only in Update, so loading lasts at
 * least the minimum delay after the last SetLoading(true).
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.UI.EventLeaderboard;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Frictionless;
using UnityEngine;
using UnityEngine.Serialization;

namespace Branevia.Pepe.Business.UI.Leaderboards
{
    /// <summary>
    /// ViewModel for the UI that shows the list of competitors of a specific league, only the top 3
    /// </summary>
    public class LeaderboardCompetitorsViewModel : ViewModel
    {
        //-----------------------------------------------------------------------
        // Constants
        //-----------------------------------------------------------------------

        private const string _emptyPlayerDescriptionLocKey = "empty_leaderboard_description";

        private const string _emptyAllianceDescriptionLocKey = "empty_alliance_leaderboard_description";

        private const string _lowPopulatedPlayerDescriptionLocKey = "low_populated_leaderboard_description";

        private const string _lowPopulatedAllianceDescriptionLocKey = "low_populated_alliance_leaderboard_description";

        /// <summary>
        /// Localized format string, filled with the one-based tier number in
        /// ShowEventLeaderboardCompetitors.
        /// </summary>
        private const string _tierLockKey = "leaderboard_panel_tier_bar";

        //-----------------------------------------------------------------------
        // Public binding
        //-----------------------------------------------------------------------

        [SerializeField]
        [FormerlySerializedAs("First")]
        private LeaderboardItemViewModel _first;

        [SerializeField]
        [FormerlySerializedAs("Second")]
        private LeaderboardItemViewModel _second;

        [SerializeField]
        [FormerlySerializedAs("Third")]
        private LeaderboardItemViewModel _third;

        /// <summary>
        /// _tierFirst and _tierSecond are the two podium slots used instead of _first, _second and
        /// _third when the event tier is not the first one.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("TierFirst")]
        private LeaderboardItemViewModel _tierFirst;

        [SerializeField]
        [FormerlySerializedAs("TierSecond")]
        private LeaderboardItemViewModel _tierSecond;

        /// <summary>
        /// Every player below the podium; a new list is built on each update that reaches the
        /// remaining-players branch.
        /// </summary>
        public PropertyBinding<List<LeaderboardCompetitorInfo>> RemainingPlayerList;

        public PropertyBinding<string> TierString;

        public PropertyBinding<string> EmptyDescription;

        public PropertyBinding<string> LowPopulatedDescription;

        public PropertyBinding<bool> HasPlayers;

        public PropertyBinding<bool> HasTopPlayersOnly;

        /// <summary>
        /// Set true only when there are more players than podium slots; with an empty list
        /// UpdatePlayersList leaves it unchanged.
        /// </summary>
        public PropertyBinding<bool> ShowFourthAndOnPlayers;

        /// <summary>
        /// True for competitive boards and for event tier index 0; it selects between the
        /// three-slot and the two-slot podium.
        /// </summary>
        public PropertyBinding<bool> IsNotEventLowerTier;

        public PropertyBinding<bool> IsLoading;

        //-----------------------------------------------------------------------
        // Private fields
        //-----------------------------------------------------------------------

        [SerializeField]
        [Range(0f, 5f)]
        private float _minDelayToLoad = 0.6f;

        [SerializeField]
        private EventLeaderboardCompetitorCentralizerComponent[] _competitorsCentralizer;

        private bool _showScreen; // used in Update to show the screen when it is really updated

        private bool _isInitialized; // done to avoid initializing anything in awake

        /// <summary>
        /// Time.time at which loading may end; only SetLoading(true) sets it.
        /// </summary>
        private float _nextShowTime;

        private LocalizationService _localizationService;

        //-----------------------------------------------------------------------
        // Public methods
        //-----------------------------------------------------------------------

        public void ClearState()
        {
            if (!_isInitialized)
            {
                //This is done here to avoid initialize things before the script are enabled.
                //Start is not being working with enabled = false.
                _isInitialized = true;
                // Resolved only here, so UpdateDescription and ShowEventLeaderboardCompetitors
                // need ClearState to have run once before them.
                _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            }

            ShowFourthAndOnPlayers.Value = false;
            HasPlayers.Value = true;
            HasTopPlayersOnly.Value = false;

            SetLoading(true);
        }

        // ReSharper disable once UnusedMember.Local
        private void Update()
        {
            // Nothing to reveal until UpdatePlayersList has called SetLoading(false).
            if (!_showScreen)
            {
                return;
            }

            // Example: SetLoading(true) at 10.0 s with a 0.6 s delay gives 10.6. Data arriving at
            // 10.2 stays in loading until the first frame at or after 10.6, and data arriving at
            // 11.0 is shown on the next frame.
            if (Time.time - _nextShowTime < 0)
            {
                return;
            }

            // Cleared so the reveal happens once per load.
            _showScreen = false;
            IsLoading.Value = false;
        }

        public void OnBeforeSelectLeague()
        {
            SetLoading(true);
            HasPlayers.Value = true;
            HasTopPlayersOnly.Value = false;
        }

        public void ShowCompetitiveCompetitors(List<LeaderboardCompetitorInfo> players)
        {
            UpdateDescription(false);
            // Competitive boards always use the three-slot podium.
            IsNotEventLowerTier.Value = true;
            UpdatePlayersList(players);
        }

        public void ShowEventLeaderboardCompetitors(List<LeaderboardCompetitorInfo> players,
            bool isAllianceEvent, int tierIndex)
        {
            UpdateDescription(isAllianceEvent);
            // Example: tierIndex 0 formats the tier text with 1, and tierIndex 2 formats it with
            // 3.
            TierString.Value = string.Format(_localizationService.Localize(_tierLockKey), tierIndex + 1);
            // Only the first event tier gets three podium slots; lower tiers get two.
            IsNotEventLowerTier.Value = tierIndex == 0;
            UpdatePlayersList(players);
        }

        //-----------------------------------------------------------------------
        // Private methods
        //-----------------------------------------------------------------------

        private void UpdatePlayersList(List<LeaderboardCompetitorInfo> players)
        {
            HasPlayers.Value = players.Count > 0;
            // Podium size: 3 slots for first tiers and 2 for lower event tiers. The remaining list
            // starts right after these slots.
            var playersToHide = IsNotEventLowerTier.Value ? 3 : 2;

            if (IsNotEventLowerTier.Value)
            {
                // Slots without a player receive null, which the item view model marks as having
                // no valid data.
                _first.SetData(players.Count > 0 ? players[0] : null);
                _second.SetData(players.Count > 1 ? players[1] : null);
                _third.SetData(players.Count > 2 ? players[2] : null);
                // True when the whole list fits on the podium, for example 1 to 3 players with
                // three slots. With 0 players HasPlayers is false, so this is false as well.
                HasTopPlayersOnly.Value = HasPlayers.Value && players.Count < playersToHide + 1;
            }
            else
            {
                // Lower tiers leave _first, _second and _third untouched and fill only the two
                // tier slots.
                HasTopPlayersOnly.Value = HasPlayers.Value && players.Count < playersToHide + 1;
                _tierFirst.SetData(players.Count > 0 ? players[0] : null);
                _tierSecond.SetData(players.Count > 1 ? players[1] : null);
            }

            //We check for players count because when there is no data about the rank (or it has this issue)
            //We don't show the rest of participants
            if (HasTopPlayersOnly.Value)
            {
                ShowFourthAndOnPlayers.Value = false;
            }
            else if (HasPlayers.Value)
            {
                // Example: 5 players with a three-slot podium give GetRange(3, 2), which is
                // players four and five. This branch runs only when the count exceeds the podium
                // size, so the range is never empty.
                RemainingPlayerList.Value =
                    new List<LeaderboardCompetitorInfo>(players.GetRange(playersToHide, players.Count - playersToHide));
                ShowFourthAndOnPlayers.Value = true;

                // Each centralizer is moved to its highlight position after the remaining list is
                // replaced.
                for (var i = 0; i < _competitorsCentralizer.Length; i++)
                {
                    _competitorsCentralizer[i].MoveToHighlightPosition();
                }
            }

            // Ends the load; Update reveals the screen once the minimum delay since the last
            // SetLoading(true) has passed.
            SetLoading(false);
        }

        private void SetLoading(bool mustLoad)
        {
            // IsLoading is always raised here and lowered only in Update, so even
            // SetLoading(false) keeps loading on until at least the next frame.
            _showScreen = !mustLoad;
            IsLoading.Value = true;

            if (mustLoad)
            {
                // _minDelayToLoad (range 0 to 5 s, with a field initializer of 0.6) is the minimum
                // time loading stays visible.
                _nextShowTime = Time.time + _minDelayToLoad;
            }
        }

        private void UpdateDescription(bool isAllianceEvent)
        {
            // Alliance events get alliance wording for both the empty text and the low-population
            // text; all other boards use the player wording.
            EmptyDescription.Value =
                _localizationService.Localize(isAllianceEvent
                    ? _emptyAllianceDescriptionLocKey
                    : _emptyPlayerDescriptionLocKey);
            LowPopulatedDescription.Value =
                _localizationService.Localize(isAllianceEvent
                    ? _lowPopulatedAllianceDescriptionLocKey
                    : _lowPopulatedPlayerDescriptionLocKey);
        }
    }
}
