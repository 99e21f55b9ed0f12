/*
 * Holds one carousel banner's content for a live-ops event: localized title and description, deep
 * link, the event's state-change time and a background texture loaded asynchronously. SetData
 * fills it, IsValid decides whether the banner may be shown, and Dispose releases the texture
 * handle.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents;
using Frictionless;
using System;
using UnityEngine;

namespace Branevia.Pepe.source.Business.Gameplay.HomeScreen.Carousel
{
    [Serializable]
    public class BannerData
    {
        public PlayerItemLiveOpsEvent PlayerItem;
        public Texture2D Image;
        public string Title;
        public string Description;
        public string DeepLink;

        /// <summary>
        /// The time at which the event next changes state; 0 or less means IsValid applies no time
        /// limit.
        /// </summary>
        public long TimeReference;

        private IAssetHandle _imageHandle;

        private GlobalTimeFacade _globalTime;

        public void Dispose()
        {
            if (_imageHandle != null)
            {
                _imageHandle.Unload();
                _imageHandle = null;
                Image = null;
            }
        }

        public bool IsValid()
        {
            if (PlayerItem == null || PlayerItem.GetCurrentState() != ELiveOpsEventState.Started)
                return false;

            // With no time reference, the banner stays valid as long as the event is started.
            if (TimeReference <= 0)
                return true;

            if (_globalTime == null)
                _globalTime = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();

            // Valid only while the reference is still ahead of server time.
            return TimeReference > _globalTime.ServerTime();
        }

        public void SetData(PlayerItemLiveOpsEvent playerItem, GICarouselEvent gameItem)
        {
            PlayerItem = playerItem;
            Title = ServiceFactory.Instance.Resolve<LocalizationService>().Localize(gameItem.TitleLocKey);
            Description = ServiceFactory.Instance.Resolve<LocalizationService>().Localize(gameItem.DescriptionLocKey);
            DeepLink = gameItem.DeepLink;

            TimeReference = playerItem.GetDateToChangeState();

            var path = ServiceFactory.Instance.Resolve<AssetFacade>().GetAssetUnityPath(gameItem.Background);
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogError("[EventCarouselItemData] Carousel background image not found");
                return;
            }

            // A previous handle is unloaded before the new load starts.
            if (_imageHandle != null)
            {
                _imageHandle.Unload();
            }

            _imageHandle = AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(path, OnAssetLoaded);
        }

        private void OnAssetLoaded(IAssetHandle obj)
        {
            // Image stays null until this runs, and is null if the asset is not a Texture2D; the
            // carousel skips items without an image.
            Image = obj.Asset as Texture2D;
        }
    }
}
