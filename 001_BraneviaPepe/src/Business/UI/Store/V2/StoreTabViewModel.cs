/*
 * Displays one store tab from a StoreViewData: name, notification badge, selection state and an
 * optional banner with either fixed text and colour or a countdown. SetData binds these and
 * subscribes to StoreSelectionToggled to mirror selection. Clicking forwards to ClickStore and
 * clears the badge after a delay. Update refreshes the countdown text about once a minute using
 * unscaled time, which is unaffected by the time scale.
 */
using System.Collections;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Store.V2
{
	public class StoreTabViewModel : ViewModel
	{
		public PropertyBinding<bool> SelectedStoreToggle;

		public PropertyBinding<string> TabName;

		public PropertyBinding<bool> HasBanner;

		public PropertyBinding<bool> IsTimerBanner;

		public PropertyBinding<string> BannerText;

		public PropertyBinding<Color> BannerBackgroundColor;

		public PropertyBinding<System.Collections.Generic.IEnumerable<string>> NotificationBadge;

		public Color TimerBannerColor = Color.gray;

		/// <summary>
		/// The localization service is resolved on first use.
		/// </summary>
		private readonly Branevia.Util.LazyObject<LocalizationService> _localizationService = new Branevia.Util.LazyObject<LocalizationService>(ServiceFactory.Instance.Resolve<LocalizationService>);

		private const float _timerUpdateFrequencyInSeconds = 60f;

		private float _nextUpdateTime;

		private StoreViewData _storeData;

		[UsedImplicitly]
		private void Update()
		{
			// Tabs without data or without a remaining-time function never update.
			if (_storeData == null || _storeData.GetStoreRemainingTimeFunc == null)
			{
				return;
			}
			if (Time.unscaledTime > _nextUpdateTime)
			{
				// Subtracting the overshoot keeps updates on a 60-second grid: due at 60 and run
				// at 60.5 gives a next time of 120. After a long gap the next time can still be in
				// the past, so updates run on following frames until it catches up.
				_nextUpdateTime = Time.unscaledTime + _timerUpdateFrequencyInSeconds - (Time.unscaledTime - _nextUpdateTime);
				UpdateTimeRemaining(_storeData.GetStoreRemainingTimeFunc());
			}
		}

		public override void SetData(object data)
		{
			if (_storeData != null)
			{
				// Detaching from the old data keeps a reused tab from reacting to the previous
				// store's toggles.
				_storeData.StoreSelectionToggled -= ToggleStoreSelection;
			}
			_storeData = (data as StoreViewData);
			if (_storeData == null)
			{
				// Non-StoreViewData input leaves the bindings as they were.
				return;
			}
			_storeData.StoreSelectionToggled += ToggleStoreSelection;
			SelectedStoreToggle.Value = _storeData.IsSelected;
			TabName.Value = _storeData.StoreName;
			NotificationBadge.Value = InGameNotificationUtils.Format(_storeData.NotificationValue, 3);
			HasBanner.Value = (_storeData.BannerType != EBannerType.None);
			if (HasBanner.Value)
			{
				IsTimerBanner.Value = (_storeData.BannerType == EBannerType.Timer);
				if (IsTimerBanner.Value)
				{
					// Sets the countdown text at once; Update only refreshes it after that.
					UpdateTimeRemaining(_storeData.GetStoreRemainingTimeFunc());
					BannerBackgroundColor.Value = TimerBannerColor;
				}
				else
				{
					BannerText.Value = _storeData.BannerText;
					BannerBackgroundColor.Value = _storeData.BannerColor;
				}
			}
		}

		private IEnumerator DisableNotificationBadge()
		{
			// The badge is never cleared for the store whose id equals
			// StoreFacade.StaticReatomizerStoreId.
			if (_storeData.StoreId == StoreFacade.StaticReatomizerStoreId)
			{
				yield break;
			}
			yield return new WaitForSeconds(1.5f);
			NotificationBadge.Value = null;
		}

		public void OnStoreClicked()
		{
			// Badge clearing starts before the click event is raised to listeners.
			EventProxy.StartCoroutine(DisableNotificationBadge());
			_storeData.ClickStore();
		}

		/// <summary>
		/// Runs on both selection and deselection, so either one starts badge clearing.
		/// </summary>
		private void ToggleStoreSelection(object sender, System.EventArgs e)
		{
			SelectedStoreToggle.Value = _storeData.IsSelected;
			EventProxy.StartCoroutine(DisableNotificationBadge());
		}

		private void UpdateTimeRemaining(int remainingTime)
		{
			BannerText.Value = TimeFormat.FormatTime(remainingTime, _localizationService.Value);
		}
	}
}
