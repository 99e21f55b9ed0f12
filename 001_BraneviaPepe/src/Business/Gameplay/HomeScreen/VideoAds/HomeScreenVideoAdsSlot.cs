/*
 * Keeps a home-screen slot in step with the rewarded video ad state and with UI view changes.
 * Awake subscribes both handlers and OnDestroy removes them. The ad-state handler decides whether
 * to load, retry once or give up, and the view handler begins or ends the video ads opportunity.
 * The two handlers share _isActive and _canRetry. Clicking opens the ads popup while a video is
 * loaded or loading, and a message box otherwise.
 */
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Services.Advertisement;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Branevia.Pepe.Business.Gameplay.HomeScreen.VideoAds
{
    public class HomeScreenVideoAdsSlot : BaseHomeScreenSlot
    {
        
        /// <summary>
        /// Set true only when a video reaches Loaded, and cleared on an unrecoverable error or a
        /// failed load with no retry left; the view handler does nothing while it is false.
        /// </summary>
        bool _isActive;
        /// <summary>
        /// Starts false, so a failure before any Loaded state ends the opportunity at once; after
        /// Loaded, one failure is retried.
        /// </summary>
        bool _canRetry;

        [SerializeField] MessageBoxHelper _messageBoxHelper;

        private void Awake()
        {
            AdvertisementManager.RewardedVideo.OnChanged += OnRewardedVideoStateChanged;
            UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChange;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AdvertisementManager.RewardedVideo.OnChanged -= OnRewardedVideoStateChanged;
            UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Re-reads the current ad state, because changes raised while the slot was disabled
            // are not replayed.
            OnRewardedVideoStateChanged(AdvertisementManager.RewardedVideo.State);
        }

        protected override void OnEnterHomeScreen()
        {
            base.OnEnterHomeScreen();
            OnRewardedVideoStateChanged(AdvertisementManager.RewardedVideo.State);
        }

        private void OnAfterViewStateChange(string previous, string current, int layer, object context)
        {
            // Ignores view changes until a video has loaded at least once in this cycle.
            if (!_isActive || !IsUnlocked())
            {
                return;
            }
            
            if (UIManagerUtils.IsAtUIState("HOME") && !UIManagerUtils.IsAtUIState("LOADING_01"))
            {
                // The opportunity is closed when the game changes back to the LOADING_01 state.
                // This is because the LOADING_01 state is short lived and is always interupted if a blocker condition 
                // (such as during tutorials) is true.
                //
                // Some tweaks are made here to handle sitatutions where they're at the home screen but
                // a sudden state change takes them else where before the LOADING_01 state can be applied.
                
                AdvertisementManager.BeginVideoAdsOpportunity();
                // Leaves Unavailable untouched so the state handler's retry logic keeps control of
                // it.
                if (AdvertisementManager.RewardedVideo.State == EAdvertisementState.Unavailable)
                    return;
                
                switch (AdvertisementManager.RewardedVideo.State)
                {
                    // These states belong to a video that has already finished or failed, so they
                    // are reset when the player returns home.
                    case EAdvertisementState.Rewarded:
                    case EAdvertisementState.Shown:
                    case EAdvertisementState.LoadFailed:
                        AdvertisementManager.ResetRewardedVideoState();
                        break;
                }
            }
            else
            {
                AdvertisementManager.EndVideoAdsOpportunity();
            }
        }

        private void OnRewardedVideoStateChanged(EAdvertisementState state)
        {
            // && binds tighter than ||, so this returns when the slot is locked, or when tutorials
            // are enabled and the on-rails tutorial is not yet completed.
            if (!IsUnlocked() || !TutorialFacade.DisableTutorial && !ServiceFactory.Instance.Resolve<TutorialFacade>().OnRailsTutorialCompleted)
            {
                return;
            }
            
            switch (state)
            {
                case EAdvertisementState.Available:
                case EAdvertisementState.ShowFailed:
                    EventProxy.InvokeNextFrame(AdvertisementManager.LoadRewardedVideo);
                    break;
                case EAdvertisementState.UnrecoverableError:
                    _isActive = false;
                    AdvertisementManager.EndVideoAdsOpportunity();
                    break;
                case EAdvertisementState.Unavailable:
                case EAdvertisementState.LoadFailed:
                    // Trace: Loaded sets _canRetry true; a first LoadFailed clears it and
                    // schedules a reset; a second failure before another Loaded deactivates the
                    // slot.
                    if (_canRetry)
                    {
                        _canRetry = false;
                        EventProxy.InvokeNextFrame(AdvertisementManager.ResetRewardedVideoState);
                    }
                    else
                    {
                        _isActive = false;
                        AdvertisementManager.EndVideoAdsOpportunity();
                    }
                    break;
                case EAdvertisementState.Loaded:
                    _canRetry = true;
                    _isActive = true;
                    AdvertisementManager.BeginVideoAdsOpportunity();
                    break;
            }            
        }

        protected override void DoClick()
        {
            base.DoClick();
            if (AdvertisementManager.RewardedVideo.State == EAdvertisementState.Loaded
                || AdvertisementManager.RewardedVideo.State == EAdvertisementState.Loading)
            {
                // Loading also counts, so the popup can open before the video finishes loading.
                UIManager.Instance.ChangeState("VIDEOS_ADS_POPUP");
            }
            else
            {
                _messageBoxHelper.ShowMessageBox(null, null);
            }
        }
        
        public override bool IsUnlocked()
        {
            return true;
        }
    }
}
