/*
 * Shows an alliance leaderboard event's title, short description, countdown and league art.
 * SetData resolves services on first use, stores the event info, requests the default league's
 * assets, localizes the texts and starts a clock that writes the countdown into EventTimer. The
 * league callback sets the palette and background later. The two click handlers open leaderboard
 * screens with the stored event info.
 */
using Branevia.Pepe.Business.UI.Common;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Alliance.Joined
{
    public class AllianceLeaderboardEventViewModel : ViewModel
    {
        public PropertyBinding<string> EventDescription = new PropertyBinding<string>();
        public PropertyBinding<string> EventTitle = new PropertyBinding<string>();
        public PropertyBinding<string> EventTimer = new PropertyBinding<string>();
        public PropertyBinding<LeaderboardPaletteSO> EventPalette = new PropertyBinding<LeaderboardPaletteSO>();
        public PropertyBinding<Texture2D> EventBackground = new PropertyBinding<Texture2D>();
        
        private LocalizationService _localizationService;
        private Core.PepePlatform.Model.EventLeaderboard.EventLeaderboardInfo _eventInfo;
        private AutomaticClockHelper _clock;
        private EventLeaderboardFacade _eventLeaderboardFacade;
        private AssetFacade _assetFacade;
        /// <summary>
        /// Set after the first SetData so services and the clock are created only once.
        /// </summary>
        private bool _initialized;

        private LeaderboardLeaguePalleteLoader _leaderboardPaletteLoader = new LeaderboardLeaguePalleteLoader();

        public override void OnHide()
        {
            base.OnHide();
            // Stops the countdown clock when the panel hides.
            if (_clock != null)
            {
                _clock.Dispose();
            }
        }
        
        public override void SetData(object data)
        {
            var eventInfo = data as Core.PepePlatform.Model.EventLeaderboard.EventLeaderboardInfo;
            // Data of another type is ignored, and the previous event stays on screen.
            if (eventInfo == null)
            {
                return;
            }
            
            if (!_initialized)
            {
                // The clock is bound to EventTimer, so it writes the countdown text itself.
                _clock ??= new AutomaticClockHelper(EventTimer, null, null);
                _eventLeaderboardFacade = ServiceFactory.Instance.Resolve<EventLeaderboardFacade>();
                _assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
                _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
                _initialized = true;
            }

            _eventInfo = eventInfo;

            // Loads the default league's assets from the path of its AssetObjectId;
            // OnLeagueAssetLoaded applies them when they arrive.
            _eventLeaderboardFacade.LoadEventLeaderboardLeagueAssets(_leaderboardPaletteLoader, _assetFacade.GetAssetUnityPath(eventInfo.Config.DefaultLeague.AssetObjectId), OnLeagueAssetLoaded);
            EventDescription.Value = _localizationService.Localize(eventInfo.Config.ShortDescriptionLocKey);
            EventTitle.Value = _localizationService.Localize(eventInfo.Config.NameLocKey);

            SetEventTimer();
        }
        
        private void OnLeagueAssetLoaded(LeaderboardLeagueAssets loadedAsset, string id)
        {
            // The background is the palette's BGTexture, so both bindings change together.
            EventPalette.Value = loadedAsset.Pallete;
            EventBackground.Value = loadedAsset.Pallete.BGTexture;
        }

        private void SetEventTimer()
        {
            if (_clock != null)
            {
                // Reads the remaining time from the event info now, and the clock counts down from
                // that value.
                var timerValue = _eventInfo.GetRemainingTimeAndRefreshState();
                _clock.SetRemainingTime(timerValue);
                _clock.Start();
            }
        }
        
        public void OnClick()
        {
            // Opens the main leaderboard screen for the stored event; OnInfoClick opens its
            // individual contribution screen.
            UIManager.Instance.ChangeState("LEADERBOARDS", _eventInfo);
        }

        public void OnInfoClick()
        {
            UIManager.Instance.ChangeState("LEADERBOARDS_INDIVIDUAL_CONTRIBUTION", _eventInfo);
        }
    }
}
