/*
 * Holds the data for one store tab, shared by the tab group and the tab view models. SelectStore
 * and DeselectStore change IsSelected, send an analytics event and raise StoreSelectionToggled
 * only when the state actually changes. ClickStore raises StoreClicked with the store id.
 * CompareWith tells the list refresh how much changed between two versions of a tab.
 */
using System;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Store.V2
{
	public class StoreViewData : IGenericResultComparer<StoreViewData, EDataRefreshType>
	{
		public string StoreId;

		public string StoreName;

		public EBannerType BannerType;

		public string BannerText;

		public Color BannerColor;

		public EStoreIdentifier StoreIdentifier;

		public int NotificationValue;

		public Func<int> GetStoreRemainingTimeFunc;

		public bool IsSelected;

		public event StoreViewEventHandler StoreSelectionToggled;

		public event StoreViewEventHandler StoreClicked;

		public void SelectStore()
		{
			// Repeated calls do nothing, so the analytics event and toggle event fire once per
			// change.
			if (!IsSelected)
			{
				IsSelected = true;
				string action = "open_shop_" + AnalyticsManager.Instance.ToStoreAction(StoreIdentifier);
				ServiceFactory.Instance.Resolve<ShopFacade>().TrackShopEvent(action, null, null, null);
				if (this.StoreSelectionToggled != null)
				{
					this.StoreSelectionToggled(this, StoreViewEventArgs.Empty);
				}
			}
		}

		public void DeselectStore()
		{
			if (IsSelected)
			{
				IsSelected = false;
				// The action name is built from the prefix and the store's analytics name, as on
				// selection.
				string action = "close_shop_" + AnalyticsManager.Instance.ToStoreAction(StoreIdentifier);
				ServiceFactory.Instance.Resolve<ShopFacade>().TrackShopEvent(action, null, null, null);
				if (this.StoreSelectionToggled != null)
				{
					this.StoreSelectionToggled(this, StoreViewEventArgs.Empty);
				}
			}
		}

		public void ClickStore()
		{
			if (this.StoreClicked != null)
			{
				// Unlike the toggle events, this one carries the tab's StoreId.
				this.StoreClicked(this, new StoreViewEventArgs(StoreId));
			}
		}

		public EDataRefreshType CompareWith(StoreViewData other)
		{
			// A different id or missing data means FadeOut. Same id with a different badge count
			// means Instant, for example 2 versus 3. Otherwise None, since other fields are not
			// compared.
			if (other == null || !string.Equals(StoreId, other.StoreId))
			{
				return EDataRefreshType.FadeOut;
			}
			if (NotificationValue != other.NotificationValue)
			{
				return EDataRefreshType.Instant;
			}
			return EDataRefreshType.None;
		}
	}
}
