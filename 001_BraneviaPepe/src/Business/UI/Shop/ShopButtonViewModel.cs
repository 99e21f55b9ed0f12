/*
 * Backs a single shop button: SetData takes a PlayerItemStore, fills its localized title, starts
 * an asynchronous background material load and formats its notification badge count. Stores
 * identified as Offerwall get extra handling. OnShow subscribes to the offerwall's state changes
 * and requests a load, and OnHide unsubscribes. GoToShop then either shows the loaded offerwall or
 * a try-later message box. Any other store is opened through the UI state resolver.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Frictionless;
using UnityEngine;

using Branevia.Pepe.Core.PepePlatform.Services.Advertisement;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Util;

namespace Branevia.Pepe.Business.UI.Shop
{
	public class ShopButtonViewModel : ViewModel
	{
		public PropertyBinding<string>                     StoreName;
		public PropertyBinding<PlayerItemStore>            Store;
		public PropertyBinding<Material>                   Material;
		public PropertyBinding<Material>				   Background;
		public PropertyBinding<bool>                       ShowLoadingWheel;
		public PropertyBinding< bool >                     IsOffweWall;
		public PropertyBinding<IEnumerable<string>>        NotificationBadge;

		private bool _isOfferWallShop = false;
		private bool _offerwallTryLater = false;
		private readonly string OfferwallPopupTitle = "offerwall_popup_title";
		private readonly string OfferwallPopupMessage = "offerwall_popup_description";
		private readonly string OfferwallPopupTryLaterTitle = "offerwall_popup_title";
		private readonly string OfferwallPopupTryLaterMessage = "offerwall_popup_try_later_description";

		public override void SetData(object data)
		{
			base.SetData(data);
			// SetData expects a PlayerItemStore, since the identifier check on the next line reads
			// Store.Value right after this cast.
			Store.Value = data as PlayerItemStore;
			_isOfferWallShop = Store.Value.StoreIdentifier == EStoreIdentifier.Offerwall;
			IsOffweWall.Value = _isOfferWallShop;
			UpdateInfo();
		}

		public override void OnShow()
		{
			// Relies on SetData having run first, because that is where the offerwall flag is set.
			if( _isOfferWallShop )
			{
				ShowLoadingWheel.Value = false;
				AdvertisementManager.Offerwall.OnChanged += OnOfferwallStateChange;
				AdvertisementManager.LoadOfferwall();
			}

			base.OnShow();
		}

		public override void OnHide()
		{
			ShowLoadingWheel.Value = false;
			if( _isOfferWallShop )
			{
				// Matches the subscription made in OnShow, so a hidden button stops reacting to
				// offerwall state changes.
				AdvertisementManager.Offerwall.OnChanged -= OnOfferwallStateChange;
			}

			base.OnHide();
		}

		private void UpdateInfo()
		{
			var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
			var storeKey = LocalizationFacade.GetLocalizationKey(Store.Value, "TITLE", assetFacade, Core.PepePlatform.Services.GameItem.EAssetType.TitleKey);
			StoreName.Value = ServiceFactory.Instance.Resolve<LocalizationService>().Localize(storeKey);
			// Cleared before the asynchronous load so the button does not keep an earlier store's
			// material. If the loaded handle has no asset, it stays null.
			Background.Value = null;
			assetFacade.GetAssetFromAssetMapByType( Store.Value.Name, Store.Value.AssetsMap, OnBackgroundLoaded, Core.PepePlatform.Services.GameItem.EAssetType.Background);

			int BadgeCount = NotificationBadgeManager.Instance.GetNotificationValue<StoreNotificationBadgeNode>(Store.Value.ItemId, false);
			NotificationBadge.Value = InGameNotificationUtils.Format(BadgeCount, 3);
		}

		private void OnBackgroundLoaded(IAssetHandle obj)
		{
			if (obj.Asset == null)
				return;
			Background.Value = (Material)obj.Asset;
		}

		private void OnOfferwallStateChange( EAdvertisementState state )
		{
			if( state == EAdvertisementState.Rewarded)
			{
				UIManagerUtils.MessageBox(OfferwallPopupTitle, OfferwallPopupMessage, null, null);
			}
			// Any state other than these three, such as Rewarded after its popup, schedules a
			// fresh load on the next frame so the offerwall is available again.
			if( state != EAdvertisementState.Unavailable && 
				state != EAdvertisementState.Loading &&
				state != EAdvertisementState.Loaded )
			{
				EventProxy.InvokeNextFrame(AdvertisementManager.LoadOfferwall);
			}
			// Only Unavailable sets the try-later flag read by GoToShop, and any later state
			// clears it.
			_offerwallTryLater = state == EAdvertisementState.Unavailable;
			ShowLoadingWheel.Value = ( state == EAdvertisementState.Loading );
		}

		public void GoToShop()
		{
			if( _isOfferWallShop )
			{
				// If the offerwall is neither Loaded nor marked try-later, for example while it is
				// still loading, a tap does nothing.
				if( AdvertisementManager.Offerwall.State == EAdvertisementState.Loaded )
					EventProxy.InvokeNextFrame(AdvertisementManager.ShowOfferwall);
				else if( _offerwallTryLater )
					UIManagerUtils.MessageBox(OfferwallPopupTryLaterTitle, OfferwallPopupTryLaterMessage, null, null);
			}
			else
				 ServiceFactory.Instance.Resolve<UIStateResolver>().GoToStore(Store.Value);
		}
	}
}
