/*
 * Presents one leaderboard row. SetData takes a LeaderboardCompetitorInfo and uses an empty Id to
 * decide whether the row is an alliance or a player, then pushes name, score, level, title,
 * alliance tag and flag into bindings. The position then sets the medal badges and the position
 * text colour. Badges are reset first because the same view model is filled again for other
 * competitors. OnPlayerNamePressed uses the stored player id to open that player's profile state.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade.PlayerProfile;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Frictionless;
using UnityEngine;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.Leaderboards
{
    public class LeaderboardItemViewModel : ViewModel
    {
        //-----------------------------------------------------------------------
        // Pose fields
        //-----------------------------------------------------------------------

        [SerializeField]
        private Color _goldPositionTextColor;

        [SerializeField]
        private Color _silverPositionTextColor;

        [SerializeField]
        private Color _bronzePositionTextColor;

        [SerializeField]
        private Color _defaultPositionTextColor;

        /// <summary>
        /// Wraps an alliance name for display; with the default format, an alliance called Wolves
        /// shows as [Wolves].
        /// </summary>
        [SerializeField]
        private string _allianceNameFormatText = "[{0}]";

        //-----------------------------------------------------------------------
        // Bindings
        //-----------------------------------------------------------------------

        public PropertyBinding<int> PositionBinding;

        public PropertyBinding<int> LevelBinding;

        public PropertyBinding<string> TrophiesBinding;

        public PropertyBinding<bool> ShowLevel;

        public PropertyBinding<bool> ShowHighlightedBackgroundBinding;

        public PropertyBinding<bool> PlayerHasTitle;

        public PropertyBinding<bool> PlayerHasAlliance;

        public PropertyBinding<bool> HasValidData;

        public PropertyBinding<string> NameBinding;

        public PropertyBinding<string> PlayerTitleBinding;

        public PropertyBinding<string> AllianceNameBinding;

        public PropertyBinding<Color> PositionTextColorBinding;

        public PropertyBinding<bool> IsAllianceCompetitor;

        public PropertyBinding<AllianceFlagSourceAndPaletteAssetIds> AllianceFlag;

        public PropertyBinding<bool> ShowGoldBadgeBinding;

        public PropertyBinding<bool> ShowSilverBadgeBinding;

        public PropertyBinding<bool> ShowBronzeBadgeBinding;

        //-----------------------------------------------------------------------
        // Private fields
        //-----------------------------------------------------------------------

        private string _playerId;

        //-----------------------------------------------------------------------
        // Public methods
        //-----------------------------------------------------------------------

        public override void SetData(object data)
        {
            if (data == null)
            {
                // Only HasValidData changes here; all other bindings and _playerId keep their
                // previous values.
                HasValidData.Value = false;
                return;
            }

            var competitorInfo = data as LeaderboardCompetitorInfo;
            if (competitorInfo == null)
            {
                // Objects of any other type are ignored without touching any binding, not even
                // HasValidData.
                return;
            }

            HasValidData.Value = true;
            // A competitor whose Id is null or empty is treated as an alliance entry.
            IsAllianceCompetitor.Value = string.IsNullOrEmpty(competitorInfo.Id);

            if (IsAllianceCompetitor.Value)
            {
                _playerId = null;
                PlayerHasTitle.Value = false;
                ShowLevel.Value = false;
                PlayerHasAlliance.Value = false;
                // Alliance rows read AllianceInfo without a null check, so AllianceInfo must be
                // set for them.
                AllianceFlag.Value = competitorInfo.AllianceInfo.FlagAssetIds;
            }
            else
            {
                _playerId = competitorInfo.Id;
                // A level of 0 or below hides the level.
                ShowLevel.Value = competitorInfo.Level > 0;
                LevelBinding.Value = competitorInfo.Level;
                PlayerHasTitle.Value = !string.IsNullOrEmpty(competitorInfo.Title);
                // The title lookup runs even when Title is empty; PlayerHasTitle decides whether
                // the title is shown.
                PlayerTitleBinding.Value = ServiceFactory.Instance.Resolve<PlayerProfileFacade>()
                    .GetTitleById(competitorInfo.Title);
                PlayerHasAlliance.Value = competitorInfo.AllianceInfo != null;

                // Without an alliance, AllianceNameBinding and AllianceFlag keep the values from
                // the previous competitor.
                if (PlayerHasAlliance.Value)
                {
                    AllianceNameBinding.Value = string.Format(_allianceNameFormatText, competitorInfo.AllianceInfo.Name);
                    AllianceFlag.Value = competitorInfo.AllianceInfo.FlagAssetIds;
                }
            }

            PositionBinding.Value = competitorInfo.Position;
            NameBinding.Value = competitorInfo.Name;
            TrophiesBinding.Value = StringUtils.ToUnitPresentationCommaOnly(competitorInfo.Score);
            ShowHighlightedBackgroundBinding.Value = competitorInfo.IsCurrentPlayer;

            // Badges are reset before SetupPosition sets at most one, so a row that moves from
            // position 1 to 4 loses its gold badge.
            Clear();
            SetupPosition(competitorInfo.Position);
        }

        public void OnPlayerNamePressed()
        {
            // Alliance rows and empty slots have no player profile to open. The HasValidData check
            // matters because _playerId is not cleared on null data.
            if (IsAllianceCompetitor.Value || !HasValidData.Value)
            {
                return;
            }

            UIManager.Instance.ChangeState("PLAYER_PROFILE", _playerId);
        }

        //-----------------------------------------------------------------------
        // Private methods
        //-----------------------------------------------------------------------

        private void Clear()
        {
            ShowGoldBadgeBinding.Value = false;
            ShowSilverBadgeBinding.Value = false;
            ShowBronzeBadgeBinding.Value = false;
        }

        private void SetupPosition(int position)
        {
            // Positions 1, 2 and 3 get the gold, silver and bronze badge and colour. Any other
            // value, including 0 or a negative one, gets the default colour and no badge.
            switch (position)
            {
                case 1:
                    ShowGoldBadgeBinding.Value = true;
                    PositionTextColorBinding.Value = _goldPositionTextColor;
                    break;
                case 2:
                    ShowSilverBadgeBinding.Value = true;
                    PositionTextColorBinding.Value = _silverPositionTextColor;
                    break;
                case 3:
                    ShowBronzeBadgeBinding.Value = true;
                    PositionTextColorBinding.Value = _bronzePositionTextColor;
                    break;
                default:
                    PositionTextColorBinding.Value = _defaultPositionTextColor;
                    break;
            }
        }
    }
}
