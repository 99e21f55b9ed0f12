/*
 * Abstract contract for a mobile platform store: it looks up a display price for a price
 * reference, starts a purchase that reports a MobilePurchase through a callback, and confirms a
 * purchase, returning a bool.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
	public abstract class IMobileStoreService : IClientSubService
	{
		protected IMobileStoreService(ClientServices pParent) : base(pParent)
		{
		}

		public abstract string GetPrice(GIExternalPriceReferences priceReference);
		public abstract void PurchaseProduct(GIExternalPriceReferences priceReference, Action<MobilePurchase> callback);
		public abstract bool ConfirmPurchaseProduct(GIExternalPriceReferences priceReference);
	}
}
