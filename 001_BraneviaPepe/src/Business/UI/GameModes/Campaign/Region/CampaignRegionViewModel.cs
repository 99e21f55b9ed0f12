/*
 * Fills one campaign region (act) entry with its name, title, stage progress and region image, and
 * plays a one-time unlock highlight. SetData must supply an ActInfo before OnShow, because
 * UpdateData reads _act without a null check. OnHide clears the act and cancels any pending
 * highlight coroutine. RecentlyUnlocked is set only after a configurable delay. The act's
 * just-unlocked flag is reset at that same moment, so hiding the entry before the delay ends
 * leaves the flag set and the highlight plays again on the next show.
 */
using System.Collections;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.UI.Buttons.Base;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

using System;

using Branevia.Util;


namespace Branevia.Pepe.Business.UI.GameModes.Campaign.Region
{
    public class CampaignRegionViewModel : FSMButtonViewModel
    {
        public PropertyBinding<String> Name;
        public PropertyBinding<String> Title;
        public PropertyBinding<String> ConcludedStages;
        public PropertyBinding<Boolean> Available;
        public PropertyBinding<Boolean> EnableToggle;
        public PropertyBinding<String> CampaignRegionImagePath;
        public PropertyBinding<Boolean> RecentlyUnlocked;

        [Header("Localization Keys")]
        [SerializeField]
        private String _regionLockedRequiredLevel = "campaign_region_locked_required_level";

        [Header("Animation Config")]
        [SerializeField]
        private Single _unlockAnimationDelay = 1f;

        private ActInfo _act;

        /// <summary>
        /// Handle of the delayed unlock highlight, kept so OnHide can stop it.
        /// </summary>
        private Coroutine _coroutine;


        public CampaignRegionViewModel()
        {

        }


        public override void SetData(object data)
        {
            // Only stores the act. Every binding is filled later in OnShow.
            _act = data as ActInfo;
        }


        public override void OnShow()
        {
            base.OnShow();
            UpdateData();
        }


        public override void OnHide()
        {
            base.OnHide();
            _act = null;
            if (_coroutine != null)
            {
                EventProxy.StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }


        private void UpdateData()
        {
            LocalizationService localization = ServiceFactory.Instance.Resolve<LocalizationService>();

            EnableToggle.Value = false;

            Available.Value = _act.Status.Enabled;
            Name.Value = _act.GameItem.Name;
            // For an unlocked act, the title is the localized "<name>_short" key in upper case.
            // For a locked act, it is the level-requirement message.
            Title.Value = _act.Status.Enabled ? localization.Localize(_act.GameItem.Name + "_short").ToUpper() : String.Format(localization.Localize(_regionLockedRequiredLevel), _act.GameItem.RequiredPlayerLevel);

            Int32 stageCount = _act.Stages.Count;
            Int32 concludedCount = 0;

            // Counts only the unbroken run of stages from the start that have at least one star,
            // stopping at the first zero. For example, star counts 3, 2, 0, 1 give "2/4".
            for (Int32 i = 0; i < stageCount; ++i)
            {
                if (_act.Stages[i].MaximumStarCount == 0)
                {
                    break;
                }
                concludedCount++;
            }
            ConcludedStages.Value = String.Format("{0}/{1}", concludedCount, stageCount);

            SetupRegionIcon();

            if (_act.JustUnlocked)
            {
                _coroutine = EventProxy.StartCoroutine(ShowCampaignUnlockAnimation());
            }
        }


        private IEnumerator ShowCampaignUnlockAnimation()
        {
            // The highlight turns on only after this delay, and the act is marked as seen at the
            // same moment.
            yield return new WaitForSeconds(_unlockAnimationDelay);

            RecentlyUnlocked.Value = true;

            _act.ResetJustUnlockedFlag();
        }


        private void SetupRegionIcon()
        {
            // A locked act returns here, leaving the previous image path in place.
            if (!_act.Status.Enabled) { return; }

            if (_act.Chapter.Campaign.GameItem.AssetsMap.TryGetValue(EAssetType.CampaignRegionImage, out String mapIconIdAux))
            {
                var asset = ServiceFactory.Instance.Resolve<GameItemFacade>().GetModelById(mapIconIdAux, GameItemType.Asset) as GIAsset;
                if (asset == null)
                {
                    // A missing asset also returns early, so the previous path is kept.
                    Debug.LogError("GIAsset not found for CampaignRegionImage:" + mapIconIdAux);
                    return;
                }

                CampaignRegionImagePath.Value = asset.UnityPath;
            }
            else
            {
                // No image entry on the campaign clears the path.
                CampaignRegionImagePath.Value = null;
            }
        }

    }
}
