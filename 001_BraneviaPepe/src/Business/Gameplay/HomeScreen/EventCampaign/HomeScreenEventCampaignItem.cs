/*
 * Shows the banner background of the main event campaign on a private copy of a material, falling
 * back to a default texture when there is no campaign. It takes the campaign from the shared
 * EventCampaignController when enabled and again on each change event. It resolves the campaign to
 * a live-ops game item, then to an asset path, and loads that asset asynchronously. Two asset
 * handles track the image on display and the one still loading, so a late result for an outdated
 * request is unloaded instead of shown. Handles and the material copy are released on destroy.
 */
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Events;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.EventCampaign
{
    public class HomeScreenEventCampaignItem : BaseHomeScreenItem
    {
        [SerializeField] private Material _imageMaterial;
        [SerializeField] private Texture _defaultTexture;
        [SerializeField] private UnityEventMaterial _bannerImage;

        private EventCampaignController _controller;

        private CampaignInfo _currentCampaign;
        private IAssetHandle _loadingImageHandle;
        private IAssetHandle _currentImageHandle;
        
        /// <summary>
        /// Per-instance copy of _imageMaterial, so setting mainTexture here does not change the
        /// shared asset used by other renderers.
        /// </summary>
        private Material _materialInstance;

        protected override void OnEnterHomeScreen()
        {
        }

        protected override void OnBeforeLeaveHomeScreen()
        {
        }

        private void OnEnable()
        {
            // The controller and material copy are created only on the first enable; later enables
            // reuse them and only refresh the image and resubscribe.
            if (_controller == null)
            {
                _controller = (ServiceFactory.Instance.Resolve<EventCampaignController>());
                _materialInstance = Instantiate(_imageMaterial);
                _bannerImage.Invoke(_materialInstance);
            }

            var campaign = _controller.GetMainEventCampaign();
            if (campaign == null)
            {
                SetTexture(null);
            }
            else
            {
                UpdateCampaignImage(_controller.GetMainEventCampaign());
            }

            // Subscribed after the initial refresh and removed in OnDisable, so a disabled item
            // ignores changes and catches up on its next enable.
            _controller.OnEventCampaignsChanged += UpdateCampaignImage;
        }

        private void OnDisable()
        {
            _controller.OnEventCampaignsChanged -= UpdateCampaignImage;
        }

        private void OnDestroy()
        {
            if (_currentImageHandle != null)
            {
                _currentImageHandle.Unload();
                _currentImageHandle = null;
            }

            if (_loadingImageHandle != null)
            {
                _loadingImageHandle.Unload();
                _loadingImageHandle = null;
            }

            if (_materialInstance != null)
            {
                Destroy(_materialInstance);
                _materialInstance = null;
            }

            _loadingImageHandle = null;
            _currentImageHandle = null;
        }

        private void SetTexture(Texture texture)
        {
            if (_materialInstance != null)
            {
                // A null texture, from a missing campaign or an asset that is not a Texture, shows
                // _defaultTexture instead.
                _materialInstance.mainTexture = texture == null ? _defaultTexture : texture;
            }
        }

        /// <summary>
        /// Returns null at any broken link in the chain: no player event for the campaign id, no
        /// GICampaignEvent item, an empty BannerBackground id, or an id that is not a GIAsset.
        /// </summary>
        private string GetCampaignBackgroudAsset(CampaignInfo campaignInfo)
        {
            var playerEvent = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>()
                .GetPlayerEventByCampaignId(campaignInfo.CampaignId);
            var gicampaignEvent = playerEvent == null ? null : playerEvent.GetGameItem<GICampaignEvent>();

            if (gicampaignEvent == null || string.IsNullOrEmpty(gicampaignEvent.BannerBackground)) return null;

            var asset = ServiceFactory.Instance.Resolve<GameItemFacade>()
                .GetModelById(gicampaignEvent.BannerBackground, GameItemType.Asset) as GIAsset;
            return asset == null ? null : asset.UnityPath;
        }

        private void UpdateCampaignImage(CampaignInfo campaignInfo)
        {
            // Reference comparison, so a controller rebuild that picks the same CampaignInfo
            // object does not start another load.
            if (_currentCampaign == campaignInfo)
            {
                return;
            }

            _currentCampaign = campaignInfo;

            if (campaignInfo == null)
            {
                SetTexture(null);
            }
            else
            {
                var currentImagePath = GetCampaignBackgroudAsset(campaignInfo);

                // Returns without starting a load, so the material keeps whatever texture it
                // already shows while _currentCampaign already points at the new campaign.
                if (currentImagePath == null)
                {
                        Debug.LogError("[HomeScreenEventCampaignItem:UpdateCampaignInfo] BannerBackground Asset not found for campaign " + campaignInfo.GameItem.Name);
                        return;
                }

                // Replacing _loadingImageHandle here makes any earlier pending request outdated;
                // OnAssetLoaded then sees a different handle and unloads it.
                _loadingImageHandle =
                    AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(currentImagePath, OnAssetLoaded, string.Empty);
            }
        }

        private void OnAssetLoaded(IAssetHandle obj)
        {
            // Discards results for requests that were superseded, or for a request already
            // released in OnDestroy, where _loadingImageHandle is null.
            if (obj != _loadingImageHandle)
            {
                obj.Unload();
                return;
            }

            if (_currentImageHandle != null)
            {
                _currentImageHandle.Unload();
            }

            // Swaps the finished load into the current slot after unloading the previous image, so
            // at most one displayed handle stays loaded.
            _currentImageHandle = _loadingImageHandle;
            _loadingImageHandle = null;
            SetTexture(obj.Asset as Texture);
        }
    }
}
