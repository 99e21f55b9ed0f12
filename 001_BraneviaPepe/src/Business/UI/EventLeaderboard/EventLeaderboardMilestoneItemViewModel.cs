/*
 * Shows one milestone entry of an event leaderboard. SetData keeps the data only when it is an
 * EventLeaderboardMilestone, and OnShow, once that is set, fills the score, the achieved flag, the
 * reward drops and the banner state. When the milestone has a reward banner, its title is
 * localized and its icon is downloaded, and the grid's top padding is raised only when that icon
 * arrives. Without a banner, the icon is switched off and the padding is set to 0. The download
 * handle is kept so it can be unloaded before the next load.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Branevia.Pepe.Common.DownloadableAsset;
using Frictionless;

using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
    //--------------------------------------------------------------------------
    public class EventLeaderboardMilestoneItemViewModel : ViewModel
    {
        public ViewModel.PropertyBinding<string>                MilestoneScore;
        public ViewModel.PropertyBinding<bool>                  IsMilestoneAchieved;
        public ViewModel.PropertyBinding<bool>                  ShowBannerReward;
        public ViewModel.PropertyBinding<string>                BannerRewardTitle;
        public ViewModel.PropertyBinding<List<RewardDrop>>      RewardDrops;
        public ViewModel.PropertyBinding<RawImageBindingSetup>  BannerRewardIcon;

        [SerializeField]
        private GridLayoutGroup _gridLayoutGroup;
        [SerializeField] 
        private int _rewardBannerOffsetTop = 330;

        private EventLeaderboardFacade          _eventLeaderboardFacade;
        private EventLeaderboardMilestone       _eventMilestone;
        private IDownloadableAsset<Texture2D>   _iconDownloadableHandle;

        //--------------------------------------------------------------------------       

        public override void SetData(object data)
        {
            base.SetData(data);
            // Data of any other type leaves the field null, and OnShow then returns without
            // filling anything.
            _eventMilestone = data as EventLeaderboardMilestone;
        }

        //--------------------------------------------------------------------------

        public override void OnShow()
        {
            base.OnShow();

            if (_eventMilestone == null) return;

            if (_eventLeaderboardFacade == null)
                _eventLeaderboardFacade = ServiceFactory.Instance.Resolve<EventLeaderboardFacade>();

            SetupEventLeaderboardMilestone();
        }

        //--------------------------------------------------------------------------

        private void SetupEventLeaderboardMilestone()
        {
            MilestoneScore.Value = _eventMilestone.MilestoneScore.ToUnitPresentationCommaOnly();
            IsMilestoneAchieved.Value = _eventMilestone.IsMilestoneAchieved;
            ShowBannerReward.Value = _eventMilestone.HasRewardBanner;
            // The facade builds the reward drops, which is why OnShow resolves it before this
            // method runs.
            RewardDrops.Value = _eventLeaderboardFacade.GetRewardDrops(_eventMilestone.Rewards);

            if (_eventMilestone.HasRewardBanner)
            {
                LocalizationService ls = ServiceFactory.Instance.Resolve<LocalizationService>();
                BannerRewardTitle.Value = ls.Localize(_eventMilestone.TitleLocKey);
                // The earlier handle is unloaded first, so a repeated show does not keep the
                // previous download alive.
                ClearDownloadableAsset(ref _iconDownloadableHandle);
                // The loading state stays until OnIconDownloaded replaces it.
                BannerRewardIcon.Value = new RawImageBindingSetup(ERawImageBindingState.Loading, null);
                _iconDownloadableHandle = DownloadableAssetSystem.Instance.LoadAsset<Texture2D>(_eventMilestone.RewardBanner, DownloadableAssetConversion.ToTexture2D, OnIconDownloaded);
            }
            else
            {
                BannerRewardIcon.Value = RawImageBindingSetup.Off;

                if (_gridLayoutGroup != null)
                {
                    // Padding is put back to 0 because an earlier banner load on this item may
                    // have raised it.
                    _gridLayoutGroup.padding.top = 0;
                }
            }
        }

        //--------------------------------------------------------------------------

        private void OnIconDownloaded(IDownloadableAsset<Texture2D> downloadableasset)
        {
            BannerRewardIcon.Value = new RawImageBindingSetup(ERawImageBindingState.On, downloadableasset.Asset);
        
            if (_gridLayoutGroup != null)
            {
                _gridLayoutGroup.padding.top = _rewardBannerOffsetTop;
            }
            
        }

        static void ClearDownloadableAsset<T>(ref IDownloadableAsset<T> downloadableAsset)
        {
            if (downloadableAsset != null)
            {
                // The ref parameter lets the caller's own field become null after the unload.
                downloadableAsset.Unload();
                downloadableAsset = null;
            }
        }        
    }
}
