/*
 * Loads a league palette from an asset bundle and passes it, wrapped in LeaderboardLeagueAssets,
 * to a callback from the caller. A load either takes a bundle path directly or gets one from an
 * asset map: it looks up the ICON asset id, then the game item that holds its Unity path. Each
 * load creates the shared container on first use, replaces the callback and unloads the previous
 * asset, so only the latest request counts. Dispose releases the container and clears the
 * callback, so a late result is dropped, and a later load builds a new container.
 */
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Leaderboards
{
    public class LeaderboardLeaguePalleteLoader : IDisposable
    {
        private Action<LeaderboardLeagueAssets, string> _onPalleteLoaded;
        private string _leaguesAssetId;
        private BundleAssetContainer<LeaderboardPaletteSO> _bundlePalleteContainer;

        /// <summary>
        /// This overload does not set _leaguesAssetId, so the callback receives whichever id was
        /// stored last, or null.
        /// </summary>
        public void LoadLeagueAssetsAsync(string assetObject, Action<LeaderboardLeagueAssets, string> onPalleteLoaded)
        {
            if (_bundlePalleteContainer == null)
            {
                _bundlePalleteContainer = new BundleAssetContainer<LeaderboardPaletteSO>();
                _bundlePalleteContainer.OnAssetLoaded = OnAssetLoaded;
            }

            _onPalleteLoaded = onPalleteLoaded;
            _bundlePalleteContainer.Unload();
            _bundlePalleteContainer.Load(assetObject);
        }

        public void LoadLeagueAssetsAsync(Dictionary<TEAssetType, string> assetMap, Action<LeaderboardLeagueAssets, string> onPalleteLoaded)
        {
            if (_bundlePalleteContainer == null)
            {
                _bundlePalleteContainer = new BundleAssetContainer<LeaderboardPaletteSO>();
                _bundlePalleteContainer.OnAssetLoaded = OnAssetLoaded;
            }

            _onPalleteLoaded = onPalleteLoaded;
            _bundlePalleteContainer.Unload();
            // When the map, its ICON entry or the game item is missing, an error is logged and the
            // callback is never called. The previous asset has already been unloaded by then.
            if (assetMap == null )
            {
                Debug.LogErrorFormat($"Leaderboard league has no asset mapping");
                return;
            }

            // TryGetValue sets _leaguesAssetId to null when the map has no ICON entry.
            if (!assetMap.TryGetValue(TEAssetType.ICON, out _leaguesAssetId))
            {
                Debug.LogErrorFormat($"Leaderboard league asset map has no mapped ICON");
                return;
            }
            var facade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            var asset = facade.GetModelById(_leaguesAssetId, GameItemType.Asset) as GIAsset;
            if (asset == null)
            {
                Debug.LogErrorFormat("[LeaderboardLeaguePalleteLoader::LoadAsync] Couldn't found GIAsset by ID '{0}'", _leaguesAssetId);
                return;
            }
            _bundlePalleteContainer.Load(asset.UnityPath);
        }

        private void OnAssetLoaded(LeaderboardPaletteSO leaderboardPaletteSo)
        {
            // Drops results that arrive after Dispose.
            if (_onPalleteLoaded == null || _bundlePalleteContainer == null)
                return;

            // Only Pallete is set here; LeagueName stays null.
            var palleteAssets = new LeaderboardLeagueAssets();
            palleteAssets.Pallete = leaderboardPaletteSo;

            _onPalleteLoaded.Invoke(palleteAssets, _leaguesAssetId);
        }

        public void Dispose()
        {
            if (_bundlePalleteContainer != null)
            {
                _bundlePalleteContainer.Unload();
                _bundlePalleteContainer = null;
            }

            _onPalleteLoaded = null;
            _leaguesAssetId = null;
        }
    }
}
