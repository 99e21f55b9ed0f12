/*
 * Runs the rewarded-video popup by turning each rewarded-video state into binding values or
 * actions. OnShow subscribes UpdateState to the state-change event and applies the current state
 * at once, and OnHide unsubscribes and restores audio, so the two must come in pairs. ShowVideo
 * checks connectivity, mutes music and ambience, starts a 5-second timeout, requests the ad, and
 * hides the popup while locking the UI. Shown or ShowFailed cancel the timeout, and Rewarded asks
 * AdvertisementFacade for the reward. The reward callbacks unlock the UI, show the outcome and
 * reset the state to Available.
 */
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.Audio;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Advertisement;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using System.Collections;
using System.Collections.Generic;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;
namespace Branevia.Pepe.Business.UI.Advertisements
{
	public class VideoAdsViewModel : ViewModel
	{
		const string _videoAdsPopupTitle = "videoads_popup_title";
		const string _videoAdsInboxMessage = "videoads_popup_inbox";
		const string _videoAdsFailedMessage = "videoads_popup_load_failed";
		const string _videoAdsRewardId = "videoReward";
		public PropertyBinding<bool> Interactable;
		public PropertyBinding<bool> Hidden;
		public PropertyBinding<bool> LoadFailed;
		/// <summary>
		/// Handle of the pending timeout from ShowVideo, or null when none is running;
		/// CancelErrorCoroutine and the coroutine itself both clear it.
		/// </summary>
		Coroutine _waitStateCoroutine;
		public VideoAdsViewModel()
		{
		}
		public override void OnShow()
		{
			base.OnShow();
			LoadFailed.Value = false;
			Hidden.Value = false;
			AdvertisementManager.RewardedVideo.OnChanged += UpdateState;
			// The current state is applied directly, so the bindings are right on show even before
			// any change is raised.
			UpdateState(AdvertisementManager.RewardedVideo.State);
		}
		/// <summary>
		/// Hiding the popup locks the UI and showing it unlocks it, so the two always change
		/// together.
		/// </summary>
		void SetVisibility(bool visible)
		{
			Hidden.Value = !visible;
			if (visible)
			{
				UIManagerUtils.UnlockUI();
			}
			else
			{
				UIManagerUtils.LockUI();
			}
		}
		void CancelErrorCoroutine()
		{
			if (_waitStateCoroutine != null)
			{
				StopCoroutine(_waitStateCoroutine);
				_waitStateCoroutine = null;
			}
		}
		/// <summary>
		/// Shown only cancels the timeout and leaves the popup hidden and the UI locked until a
		/// later Rewarded or ShowFailed. All states not listed, such as Loading, Loaded or
		/// Available, fall to the default branch.
		/// </summary>
		void UpdateState(EAdvertisementState state)
		{
			switch (state)
			{
				case EAdvertisementState.ShowFailed:
					{
						CancelErrorCoroutine();
						SetVisibility(true);
						break;
					}
				case EAdvertisementState.Shown:
					{
						CancelErrorCoroutine();
						break;
					}

				case EAdvertisementState.Rewarded:
					{
						GetRewards();
						break;
					}

				case EAdvertisementState.Unavailable:
					{
						ClosePopup();
						break;
					}

				default:
					{
						// This reads the manager's current state rather than the argument: Loaded
						// gives Interactable true and LoadFailed false, while Loading gives both
						// false.
						Interactable.Value = AdvertisementManager.RewardedVideo.State == EAdvertisementState.Loaded;
						// Every state other than Loading and Loaded sets LoadFailed here.
						LoadFailed.Value = AdvertisementManager.RewardedVideo.State != EAdvertisementState.Loading && AdvertisementManager.RewardedVideo.State != EAdvertisementState.Loaded;
						break;
					}
			}
		}
		void GetRewards()
		{
			// The ad is over by now, so audio comes back before the reward request.
			UnmuteAudio();
			ServiceFactory.Instance.Resolve<AdvertisementFacade>().GetVideoReward(OnRewardSucess, OnRewardFailed);
		}
		public override void OnHide()
		{
			UnmuteAudio();
			AdvertisementManager.RewardedVideo.OnChanged -= UpdateState;
		}
		public void ClosePopup()
		{
			UIManager.Instance.DisableLayer(UILayers.Popup);
		}
		/// <summary>
		/// Runs only while no Shown or ShowFailed arrives; after 5 seconds it unlocks the UI, shows
		/// the failure message and forces UnrecoverableError.
		/// </summary>
		IEnumerator WaitingRewardedState()
		{
			yield return new WaitForSeconds(5f);
			UIManagerUtils.UnlockUI();
			UIManagerUtils.MessageBox(_videoAdsPopupTitle, _videoAdsFailedMessage);
			AdvertisementManager.RewardedVideo.ChangeState(EAdvertisementState.UnrecoverableError);
			// Clearing the handle here lets CancelErrorCoroutine skip a coroutine that has already
			// finished.
			_waitStateCoroutine = null;
		}
		public void ShowVideo()
		{
			ConnectionStatus connectionStatus = ServiceFactory.Instance.Resolve<ConnectionStatus>();
			if (connectionStatus.HasConnection)
			{
				MuteAudio();
				// The timeout is started before the ad request, so a state change raised during
				// ShowRewardedVideo can already find and cancel it.
				_waitStateCoroutine = StartCoroutine(WaitingRewardedState());
				AdvertisementManager.ShowRewardedVideo();
				SetVisibility(false);
			}
			else
			{
				// Without a connection no ad is requested and audio is left untouched.
				UIManager.Instance.ChangeState("NO_INTERNET_POPUP");
			}
		}
		void OnRewardFailed()
		{
			UIManagerUtils.UnlockUI();
			UIManagerUtils.MessageBox(_videoAdsPopupTitle, _videoAdsInboxMessage);
			AdvertisementManager.RewardedVideo.ChangeState(EAdvertisementState.Available);
		}
		void OnRewardSucess(List<GIItemDropEntity> obj)
		{
			UIManagerUtils.UnlockUI();
			string accreditableText = ServiceFactory.Instance.Resolve<LocalizationService>().Localize(_videoAdsPopupTitle);
			// CheckNewVideos goes to the rewards popup as its callback.
			UIManager.Instance.ChangeState("OLD_STORE_REWARDS_POPUP", false, new RewardDropContext(_videoAdsRewardId, accreditableText, obj, CheckNewVideos));
			AdvertisementManager.RewardedVideo.ChangeState(EAdvertisementState.Available);
		}
		/// <summary>
		/// After the rewards popup, reopen the video ads popup if another video is Loading or
		/// Loaded; otherwise close the popup layer.
		/// </summary>
		void CheckNewVideos()
		{
			if (AdvertisementManager.RewardedVideo.State != EAdvertisementState.Loading && AdvertisementManager.RewardedVideo.State != EAdvertisementState.Loaded)
			{
				UIManager.Instance.DisableLayer(UILayers.Popup);
			}
			else
			{
				UIManager.Instance.ChangeState("VIDEOS_ADS_POPUP");
			}
		}
		void MuteAudio()
		{
			// Music and ambience drop to -80 during the ad; UnmuteAudio sets both to 0, not to any
			// earlier level.
			AudioMixerController.Instance.SetParameterValue(EAudioMixerParameter.MusicVolume, -80f);
			AudioMixerController.Instance.SetParameterValue(EAudioMixerParameter.AmbiencesVolume, -80f);
		}
		void UnmuteAudio()
		{
			AudioMixerController.Instance.SetParameterValue(EAudioMixerParameter.MusicVolume, 0f);
			AudioMixerController.Instance.SetParameterValue(EAudioMixerParameter.AmbiencesVolume, 0f);
		}
	}
}
