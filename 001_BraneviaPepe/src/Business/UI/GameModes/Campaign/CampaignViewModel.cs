/*
 * Shows one campaign's chapters with a title and an optional banner prefab loaded from the asset
 * system. Awake records the rect anchors and the scroll start position. OnShow restores them,
 * re-aligns the rect depending on whether scrolling is enabled, reloads the sorted chapters and
 * starts the banner load. A campaign-updated message for the same campaign reloads the chapters,
 * and OnHide clears the list and destroys the banner. AboveLevel-locked chapters are hidden; the
 * rest are ordered enabled first, then by time to weekday unlock when both are day-locked, then by
 * priority.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Frictionless;
using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;
using Branevia.Messaging;

namespace Branevia.Pepe.Business.UI.GameModes.Campaign
{
    public class CampaignViewModel : ViewModel
    {
        private const float PIVOT_CENTER_ALIGNED = 0.5f;
        /// <summary>
        /// These serialized fields default to the constants and can be overridden in the inspector.
        /// The pivot uses the fields, while the anchors use the constant directly.
        /// </summary>
        [SerializeField] private float _pivotCenterAligned = PIVOT_CENTER_ALIGNED;

        private const float PIVOT_LEFT_ALIGNED = -1f;
        [SerializeField] private float _pivotLeftAligned = PIVOT_LEFT_ALIGNED;

        [SerializeField]
        private GameObject _bannerAnchor;

        [SerializeField]
        private ScrollRect _scroll;

        [SerializeField]
        private RectTransform _rect;

        /// <summary>
        /// Captured in Awake and restored at the start of every OnShow, because OnShow overwrites
        /// the anchors whenever _scroll is set.
        /// </summary>
        private Vector2 _anchorMin;
        private Vector2 _anchorMax;
        /// <summary>
        /// Keeps the vertical position from Awake with horizontal 0, so every show starts at the
        /// horizontal beginning of the scroll area.
        /// </summary>
        private Vector2 _resetPos;

        private CampaignInfo _campaign;

        public PropertyBinding<string> Title;
        public PropertyBinding<List<ChapterInfo>> Chapters;

        /// <summary>
        /// Non-null from the banner request until DestroyCurrentBanner unloads it. _bannerObj is
        /// the instance created from its asset.
        /// </summary>
        private IAssetHandle _assetHandle;
        private Object _bannerObj;

        /// <summary>
        /// Used only as temporaries inside ChapterComparer.
        /// </summary>
        private WeekDayRequirement _weekdayX;
        private WeekDayRequirement _weekdayY;

        public override void SetData(object data)
        {
            base.SetData(data);
            // Data of any other type leaves the previous campaign in place.
            if (data is CampaignInfo)
            {
                _campaign = (CampaignInfo)data;
            }
            else if (data is ChapterInfo)
            {
                _campaign = ((ChapterInfo)data).Campaign;
            }
        }

        protected override void Awake()
        {
            // Awake reads _rect before base.Awake, so _rect must be assigned in the inspector.
            _anchorMin = _rect.anchorMin;
            _anchorMax = _rect.anchorMax;

            _resetPos = _scroll != null ? new Vector2(0, _scroll.normalizedPosition.y) : Vector2.zero;

            base.Awake();
        }

        public override void OnShow()
        {
            base.OnShow();

            _rect.anchorMin = _anchorMin;
            _rect.anchorMax = _anchorMax;

            // Removes a banner left from an earlier show before a new load starts, so at most one
            // handle is held.
            DestroyCurrentBanner();

            if (_campaign != null)
            {
                var assetService = ServiceFactory.Instance.Resolve<AssetFacade>();

                Title.Value = assetService.GetMappedAssetUnityPath(_campaign.GameItem, EAssetType.CampaignBannerKey);


                if (_scroll != null)
                {
                    // With scrolling enabled, the rect is anchored at the left edge, vertically
                    // centred, and uses the left pivot. Otherwise both anchor and pivot are
                    // centred. The vertical pivot is kept.
                    _rect.anchorMax = _rect.anchorMin = new Vector2(_scroll.enabled ? 0 : PIVOT_CENTER_ALIGNED, PIVOT_CENTER_ALIGNED);
                    _rect.pivot = new Vector2(_scroll.enabled ? _pivotLeftAligned : _pivotCenterAligned, _rect.pivot.y);
                    _scroll.normalizedPosition = _resetPos;
                }

                ReloadChapters();

                if (_bannerAnchor != null)
                {
                    // The load is requested only when the campaign maps a banner asset.
                    // OnAssetLoaded instantiates it under the anchor once the asset is ready.
                    if (_campaign.GameItem.AssetsMap.ContainsKey(EAssetType.CampaignBannerAsset))
                        _assetHandle = assetService.GetAssetFromAssetMapByType(_campaign.GameItem.Name, _campaign.GameItem.AssetsMap, this.OnAssetLoaded, EAssetType.CampaignBannerAsset);
                }

            }

            // The listener is added even without a campaign, because the handler checks _campaign
            // itself.
            MessageRouter.AddListener<CampaignUpdatedMessage>(OnCampaignUpdatedMessage);
        }

        private void OnCampaignUpdatedMessage(CampaignUpdatedMessage message)
        {
            if (_campaign != null && message.Campaign.CampaignId == _campaign.CampaignId)
            {
                ReloadChapters();
            }
        }

        private void ReloadChapters()
        {
            // Requires _campaign to be non-null, which both callers check. FindAll gives a new
            // list, which is then sorted in place.
            var chapters = _campaign.Chapters.FindAll(p => !p.Status.LockReasons.Contains(ELockReason.AboveLevel));
            chapters.Sort(ChapterComparer);
            Chapters.Value = chapters;
        }

        public override void OnHide()
        {
            Chapters.Value = null;

            DestroyCurrentBanner();

            MessageRouter.RemoveListener<CampaignUpdatedMessage>(OnCampaignUpdatedMessage);

            base.OnHide();
        }

        private void OnAssetLoaded(IAssetHandle assetHandle)
        {
            // The instance is parented to the anchor and destroyed together with the handle in
            // DestroyCurrentBanner.
            _bannerObj = Instantiate(assetHandle.Asset, _bannerAnchor.transform);
        }

        private void DestroyCurrentBanner()
        {
            // The banner instance is destroyed only when a handle exists; the handle is then
            // unloaded and cleared.
            if (_assetHandle != null)
            {
                if (_bannerObj != null)
                {
                    Destroy(_bannerObj);
                }

                _assetHandle.Unload();
                _assetHandle = null;
            }
        }

        /// <summary>
        /// A negative result places x first. Enabled beats disabled; for example, enabled x against
        /// locked y returns -1. Two day-locked chapters with 3600 and 7200 remaining order the 3600
        /// one first. Otherwise a lower Priority comes first, and full ties return 0, which
        /// List.Sort may order either way.
        /// </summary>
        private int ChapterComparer(ChapterInfo x, ChapterInfo y)
        {
            if (x.Status.Enabled && !y.Status.Enabled)
            {
                return -1;
            }

            if (!x.Status.Enabled && y.Status.Enabled)
            {
                return 1;
            }

            // Both chapters' lock reasons are checked here; the result of GetUnlockRequirement is
            // cast and used directly.
            if (x.Status.LockReasons.Contains(ELockReason.LockedByDay) && y.Status.LockReasons.Contains(ELockReason.LockedByDay))
            {
                _weekdayX = x.GameItem.GetUnlockRequirement(ELockReason.LockedByDay) as WeekDayRequirement;
                _weekdayY = y.GameItem.GetUnlockRequirement(ELockReason.LockedByDay) as WeekDayRequirement;
                var remainingTimeToUnlockerX = _weekdayX.RemainingTimeToChange();
                var remainingTimeToUnlockerY = _weekdayY.RemainingTimeToChange();

                if (remainingTimeToUnlockerX < remainingTimeToUnlockerY)
                {
                    return -1;
                }

                if (remainingTimeToUnlockerX > remainingTimeToUnlockerY)
                {
                    return 1;
                }

                // Equal remaining unlock times fall back to priority, with the lower value first.
                if (x.Priority < y.Priority)
                {
                    return -1;
                }

                if (x.Priority > y.Priority)
                {
                    return 1;
                }
            }
            else
            {
                if (x.Priority < y.Priority)
                {
                    return -1;
                }

                if (x.Priority > y.Priority)
                {
                    return 1;
                }
            }

            return 0;
        }
    }
}
