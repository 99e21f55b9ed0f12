/*
 * Base for screens that show a league the player moved to. A subclass calls LoadAssets with the
 * league info, the facade loads the palette through a shared loader, and OnLeagueAssetLoaded fills
 * the palette and league-name bindings. The loaded flag goes to UpdateContentVisibility when the
 * load completes and again on each OnShow. OnHide disposes the loader and resets both the flag and
 * the name.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Services.Leaderboards;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Leaderboards.Promotions
{
    public class BaseLeagueChangingViewModel : ViewModel
    {
        public PropertyBinding<LeaderboardPaletteSO> LeaguePalette;
        public PropertyBinding<string> LeagueName;

        private LeaderboardLeaguePalleteLoader _leaderboardPalleteLoader;
        private bool _assetLoaded;

        public override void OnShow()
        {
            base.OnShow();
            UpdateContentVisibility(_assetLoaded);
        }

        public override void OnHide()
        {
            base.OnHide();
            if (_leaderboardPalleteLoader != null)
            {
                _leaderboardPalleteLoader.Dispose();
            }
            LeagueName.Value = string.Empty;
            _assetLoaded = false;
        }

        protected void LoadAssets(LeaderboardLeagueInfo info)
        {
            if (_leaderboardPalleteLoader == null)
            {
                _leaderboardPalleteLoader = new LeaderboardLeaguePalleteLoader();
            }
            LeaderboardFacade.LoadLeaderboardLeagueAssets(_leaderboardPalleteLoader, info, OnLeagueAssetLoaded);
            _assetLoaded = false;
        }

        private void OnLeagueAssetLoaded(LeaderboardLeagueAssets leagueAssets, string sourceAssetId)
        {
            var leaderboardPaletteSo = leagueAssets.Pallete;
            if (leaderboardPaletteSo == null)
            {
                Debug.LogErrorFormat("Could not load league palette {0} from bundle", sourceAssetId);
                return;
            }
            _assetLoaded = true;
            LeaguePalette.Value = leaderboardPaletteSo;
            LeagueName.Value = leagueAssets.LeagueName;
            UpdateContentVisibility(_assetLoaded);
        }

        /// <summary>
        /// Does nothing here; subclasses override it to show or hide content.
        /// </summary>
        protected virtual void UpdateContentVisibility(bool assetLoaded)
        {
        }
    }
}
