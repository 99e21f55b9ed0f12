/*
 * Sets the animator's "no videos" flag from the rewarded video state, but only while the item is
 * unlocked. It listens for state changes only while enabled, and applies the current state when
 * the home screen is entered or the item becomes unlocked. A state of Loading or Loaded clears the
 * flag; any other state sets it.
 */
using Branevia.Pepe.Core.PepePlatform.Services.Advertisement;
using Branevia.Util;

using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.VideoAds
{
    public class HomeScreenVideoAdsItem : BaseHomeScreenItem
    {
        private LazyObject<Animator> _lazyAnimator;
        private readonly int _noVideoHash = Animator.StringToHash("no videos");

        private void Awake()
        {
            // GetComponent is deferred until the animator is first used.
            _lazyAnimator = new LazyObject<Animator>(GetComponent<Animator>);
        }

        private void OnEnable()
        {
            AdvertisementManager.RewardedVideo.OnChanged += OnRewardedVideoStateChanged;
        }

        private void OnDisable()
        {
            AdvertisementManager.RewardedVideo.OnChanged -= OnRewardedVideoStateChanged;
        }

        public override void SetUnlocked(bool unlocked)
        {
            // The previous value is read before the base call changes it.
            bool wasUnlocked = _isUnlocked;
            base.SetUnlocked(unlocked);
            // Changes received while locked were ignored, so the current state is applied on the
            // locked-to-unlocked edge only.
            if (!wasUnlocked && unlocked)
            {
                OnRewardedVideoStateChanged(AdvertisementManager.RewardedVideo.State);
            }
        }

        protected override void OnEnterHomeScreen()
        {
            OnRewardedVideoStateChanged(AdvertisementManager.RewardedVideo.State);
        }

        private void OnRewardedVideoStateChanged(EAdvertisementState state)
        {
            // Locked items leave the animator untouched.
            if (!_isUnlocked)
            {
                return;
            }

            bool isLoading = state == EAdvertisementState.Loading || state == EAdvertisementState.Loaded;
            _lazyAnimator.Value.SetBool(_noVideoHash, !isLoading);
        }

        protected override void OnBeforeLeaveHomeScreen()
        {
        }
    }
}
