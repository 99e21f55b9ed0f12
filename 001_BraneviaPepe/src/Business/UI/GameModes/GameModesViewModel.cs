/*
 * Drives the game-modes screen: a list of campaigns for one group type, the locked or unlocked
 * competitive-play text, and the player's progress toward the next league. Start records the
 * layout rect's anchors and the scroll's vertical position, and each OnShow restores those
 * anchors, cancels any current battle stage, sets the competitive texts and either requests the
 * player's league rank or reuses the cached league. The campaign list is rebuilt on the next frame
 * after OnShow or a CampaignsListUpdatedMessage, and repeated requests inside one frame collapse
 * into one rebuild through _needsRefresh. League progress is shown once the league's assets have
 * loaded.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.source.Business.Gameplay.GameModes;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Services.BattleMode;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using Frictionless;
using Branevia.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.GameModes
{
    public class GameModesViewModel : ViewModel
    {
        [SerializeField] private ScrollRect _scroll;
        [SerializeField] private RectTransform _rect;
        
        private const string _competitiveLocked = "locked_competitive_desc";
        private const string _competitiveUnlocked = "competitive_play_desc";
        public PropertyBinding<bool> CompetitivePlayLocked;
        public PropertyBinding<string> CompetitivePlayDesc;
        public PropertyBinding<LeaderboardPaletteSO> LeagueInfo;
        public PropertyBinding<string> LeagueProgressionText;
        public PropertyBinding<float> LeagueProgression;
        public PropertyBinding<bool> HasLeagueInfo;
        
        private string _playerLeagueId;
        private LeaderboardPaletteSO _nextLeaguePallete;
        private int _trophiesToNextLeague;
        
        [SerializeField] private float _pivotCenterAligned = .5f;
        [SerializeField] private float _pivotLeftAligned = -1f;
        
        private Vector2 _anchorMin;
        private Vector2 _anchorMax;
        private Vector2 _resetPos;

        public PropertyBinding<List<CampaignInfo>> Campaigns;

        private int _competitivePlayUnlockLevel;
        /// <summary>
        /// True while a campaign rebuild is scheduled but has not yet run.
        /// </summary>
        private bool _needsRefresh;
        
        private CampaignsProvider _campaignsProviderInstance;
        
        private readonly List<CampaignInfo> _campaignInfoList;
        private readonly CampaignsProvider _campaignsProvider;
        private LeaderboardFacade _leaderboardFacade;

        /// <summary>
        /// Fixed unless SetData receives a group-flags value.
        /// </summary>
        private CampaignsProvider.ECampaignGroupFlags _campaignType = CampaignsProvider.ECampaignGroupFlags.Fixed;
        private LeaderboardLeaguePalleteLoader _leaderboardPalleteLoader;

        public GameModesViewModel()
        {
            _campaignsProvider = new CampaignsProvider();
            _campaignInfoList = new List<CampaignInfo>();
        }

        public override void SetData(object data)
        {
            base.SetData(data);
            if(data is CampaignsProvider.ECampaignGroupFlags groupFlags)
                _campaignType = groupFlags;
        }

        protected void Start()
        {
            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            _competitivePlayUnlockLevel = gameItemFacade.GetFeatureUnlockLevel(GameItemType.CompetitivePlayUnlocker);
            _anchorMin = _rect.anchorMin;
            _anchorMax = _rect.anchorMax;
            // Keeps the vertical scroll position and resets horizontal to 0, the left edge, for
            // later rebuilds; without a scroll the value is zero.
            _resetPos = _scroll != null ? new Vector2(0f, _scroll.normalizedPosition.y) : Vector2.zero;
        }
        
        public override void OnShow()
        {
            base.OnShow();
            var battleModeFacade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
            battleModeFacade.CancelCurrentStage();
            _rect.anchorMin = _anchorMin;
            _rect.anchorMax = _anchorMax;


            var inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            _leaderboardFacade = ServiceFactory.Instance.Resolve<LeaderboardFacade>();

            var competitivePlayLocked =
                !inventoryFacade.IsPlayerFeatureAvailable(PlayerFeatureType.CompetitivePlay);

            CompetitivePlayLocked.Value = competitivePlayLocked;
            CompetitivePlayDesc.Value =
                string.Format(
                    localizationService.Localize(competitivePlayLocked ? _competitiveLocked : _competitiveUnlocked),
                    _competitivePlayUnlockLevel);

            HasLeagueInfo.Value = false;
            LeagueProgression.Value = 0;
            LeagueProgressionText.Value = string.Empty;

            // A rank request is made when no league is cached or the player's league changed;
            // otherwise the cached palette and trophy threshold are reused.
            if (string.IsNullOrEmpty(_playerLeagueId) ||
                _playerLeagueId != _leaderboardFacade.PlayerLeagueId)
            {
                _leaderboardFacade.GetLeagueRankInfo(null, OnMyLeagueSelected);
            }
            else
                SetAllianceProgress();


            MessageRouter.AddListener<CampaignsListUpdatedMessage>(OnCampaignsListUpdatedMessageMessage);
            // Called once directly with a null message so the list is built on every show, not
            // only after an update message.
            OnCampaignsListUpdatedMessageMessage();
        }


        private void SetupCampaigns()
        {
            // The same list instance is cleared, refilled by the provider and rebound each time.
            _campaignInfoList.Clear();
            
            _campaignsProvider.GetCampaignList(_campaignType, _campaignInfoList);
            
            if (_scroll != null)
            {
                // Scrolling is enabled only for more than four campaigns; then the content is
                // anchored at the left middle and uses the left pivot, otherwise it is anchored
                // and pivoted at the center.
                _scroll.enabled = _campaignInfoList.Count > 4;
                _rect.anchorMax = _rect.anchorMin = _scroll.enabled ? new Vector2(0f, .5f) : new Vector2(.5f, .5f);
                _rect.pivot = new Vector2(_scroll.enabled ? _pivotLeftAligned : _pivotCenterAligned, _rect.pivot.y);
                _scroll.normalizedPosition = _resetPos;
            }
            
            Campaigns.Value = _campaignInfoList;
            _needsRefresh = false;
        }

        public override void OnHide()
        {
            MessageRouter.RemoveListener<CampaignsListUpdatedMessage>(OnCampaignsListUpdatedMessageMessage);
            if (_leaderboardPalleteLoader != null) _leaderboardPalleteLoader.Dispose();
            Campaigns.Value = null;
            // If league info never appeared, the cached id is dropped so the next OnShow requests
            // the rank again.
            if (!HasLeagueInfo.Value) _playerLeagueId = string.Empty;
            base.OnHide();
        }

        private void OnCampaignsListUpdatedMessageMessage(CampaignsListUpdatedMessage obj = null)
        {
            if(_needsRefresh)
                return;

            _needsRefresh = true;
            // Deferring to the next frame lets several update messages in one frame share a single
            // rebuild.
            EventProxy.InvokeNextFrame(SetupCampaigns);
        }

        private void OnMyLeagueSelected(LeaderboardRankingInfo myRankingInfo)
        {
            var myLeague = _leaderboardFacade.GetLeagueByIndex(myRankingInfo.LeagueIndex);
            // A result for a league other than the player's current one is ignored, so
            // HasLeagueInfo stays false.
            if (myLeague.LeagueId != _leaderboardFacade.PlayerLeagueId)
                return;

            _playerLeagueId = _leaderboardFacade.PlayerLeagueId;

            if (_leaderboardPalleteLoader == null)
                _leaderboardPalleteLoader = new LeaderboardLeaguePalleteLoader();

            // With a next league, its minimum trophies become the target and its assets are shown;
            // in the top league the target is 0 and the player's own league assets load instead.
            if (!string.IsNullOrEmpty(myLeague.NextLeagueId))
            {
                var nextLeague = _leaderboardFacade.GetLeague(myLeague.NextLeagueId);
                _trophiesToNextLeague = nextLeague.MinRankTrophies;
                _nextLeaguePallete = null;
                LeaderboardFacade.LoadLeaderboardLeagueAssets(_leaderboardPalleteLoader,
                    nextLeague, OnLeagueIconLoaded);
            }
            else
            {
                _trophiesToNextLeague = 0;
                _nextLeaguePallete = null;
                LeaderboardFacade.LoadLeaderboardLeagueAssets(_leaderboardPalleteLoader,
                    myLeague, OnLeagueIconLoaded);
            }
        }

        private void OnLeagueAssetLoaded(LeaderboardLeagueAssets loadedAsset, string id)
        {
            _nextLeaguePallete = loadedAsset.Pallete;
        }

        private void OnLeagueIconLoaded(LeaderboardLeagueAssets assets, string sourceAssetId)
        {
            // If the view was hidden or disabled before loading finished, the loader is disposed
            // and no bindings change.
            if (!this.isActiveAndEnabled)
            {
                if (_leaderboardPalleteLoader != null)
                    _leaderboardPalleteLoader.Dispose();
                return;
            }

            _nextLeaguePallete = assets.Pallete;
            SetAllianceProgress();
        }

        private void SetAllianceProgress()
        {
            LeagueInfo.Value = _nextLeaguePallete;
            var trophies = ServiceFactory.Instance.Resolve<InventoryFacade>()
                .Currency.Trophy;

            // With a target, shows "trophies/target" and the clamped ratio, e.g. 150 of 300 gives
            // 0.5 and 450 of 300 gives 1; without one, shows the trophy count with a full bar.
            if (_trophiesToNextLeague > 0)
            {
                LeagueProgressionText.Value = $"{trophies}/{_trophiesToNextLeague}";
                LeagueProgression.Value = Mathf.Clamp01((float)trophies / _trophiesToNextLeague);
            }
            else
            {
                LeagueProgressionText.Value = trophies.ToString();
                LeagueProgression.Value = 1;
            }

            HasLeagueInfo.Value = true;
        }
    }
}
