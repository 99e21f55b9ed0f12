/*
 * Holds the list of store tabs and keeps exactly the requested tab selected. SetStoreTabs replaces
 * the list in place. With triggerChangeData it pulses an animator binding and holds back selection
 * until AnimatorChangeDataDone, which refreshes the tab binding and applies the last requested
 * tab. OnShow and OnHide send open and close shop tracking events.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Store.V2
{
	public class StoreTabGroupViewModel : ViewModel
	{
		public PropertyBinding<bool> AnimatorTriggerChangeData;

		public PropertyBinding<List<StoreViewData>> StoreTabs;

		private bool _isChangingData;

		private string _selectStoreId;

		private StoreTabGroupViewModel()
		{
			StoreTabs.Value = new List<StoreViewData>();
		}

		public override void OnShow()
		{
			LeanplumInterstitial.Trigger(LeanplumInterstitial.LeanplumInterstitialTrigger.OpenStore, null);
			ServiceFactory.Instance.Resolve<ShopFacade>().TrackShopEvent("open_shop", null, null, null);
		}

		public override void OnHide()
		{
			base.OnHide();
			ServiceFactory.Instance.Resolve<ShopFacade>().TrackShopEvent("close_shop", null, null, null);
			_isChangingData = false;
			_selectStoreId = null;
		}

		public void SetStoreTabs(IList<StoreViewData> storeTabs, bool triggerChangeData)
		{
			StoreTabs.Value.Clear();
			// The same list instance is reused, so bound views learn of the change only through
			// ForceBindingNotification.
			StoreTabs.Value.AddRange(storeTabs);
			if (triggerChangeData)
			{
				_isChangingData = true;
				// Setting true and then false at once pulses the binding, so each call can trigger
				// the change animation again.
				AnimatorTriggerChangeData.Value = true;
				AnimatorTriggerChangeData.Value = false;
			}
			else
			{
				StoreTabs.ForceBindingNotification();
			}
		}

		public void ToggleStoreTab(string storeId)
		{
			if (_isChangingData)
			{
				// Only the last request made during the animation is kept.
				_selectStoreId = storeId;
			}
			else
			{
				ToggleStore(storeId);
			}
		}

		public void AnimatorChangeDataDone()
		{
			_isChangingData = false;
			StoreTabs.ForceBindingNotification();
			// A null or empty id means no selection was requested while animating.
			if (!string.IsNullOrEmpty(_selectStoreId))
			{
				string selectStoreId = _selectStoreId;
				_selectStoreId = null;
				ToggleStore(selectStoreId);
			}
		}

		private void ToggleStore(string storeId)
		{
			// Ordinal match: every tab with the id is selected and all others are deselected. An
			// unknown id leaves every tab deselected.
			for (int i = 0; i < StoreTabs.Value.Count; i++)
			{
				if (string.Equals(storeId, StoreTabs.Value[i].StoreId, StringComparison.Ordinal))
				{
					StoreTabs.Value[i].SelectStore();
				}
				else
				{
					StoreTabs.Value[i].DeselectStore();
				}
			}
		}
	}
}
