/*
 * Abstract contract for the game store service, covering conversion purchases, a multi-step
 * transaction purchase, and lookups of stores, products, prices and payment items.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using EStoreIdentifier = Branevia.Pepe.Business.Gameplay.Inventory.EStoreIdentifier;

namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
	public abstract class IStoreService : IClientSubService
	{
		public IStoreService(ClientServices pParent) : base(pParent)
		{
		}

		/// <summary>
		/// The callback gets the result plus an untyped second argument.
		/// </summary>
		public abstract void PurchaseConversionProduct(GIConversionProduct product, Action<PurchaseConversionProductResult, object> callback);

		/// <summary>
		/// StartPurchaseTransactionProduct reports a Facade.Store.PurchaseTransactionResult.
		/// FinishPurchaseTransactionProduct takes a result of that same type plus the
		/// MobilePurchase and reports a PurchaseTransactionProductResult.
		/// </summary>
		public abstract void StartPurchaseTransactionProduct(GITransactionProduct product, PlayerItemStore store, Action<Facade.Store.PurchaseTransactionResult> callback);

		public abstract void FinishPurchaseTransactionProduct(MobilePurchase mobilePurchase, Facade.Store.PurchaseTransactionResult result, Action<PurchaseTransactionProductResult> callback);

		/// <summary>
		/// Reports only a bool through the callback.
		/// </summary>
		public abstract void ConfirmPendingPurchaseTransactionProduct(ConfirmPurchaseInfo info, Action<bool> callback);

		/// <summary>
		/// Stores can be looked up by name string here or by EStoreIdentifier below.
		/// </summary>
		public abstract PlayerItemStore GetStoreByName(string storeName);

		public abstract PlayerItemStore GetStoreByIdentifier(EStoreIdentifier identifier);

		public abstract GIBaseProduct GetProduct(string productId);

		public abstract GIExternalPriceReferences GetPriceTier(string product);

		public abstract string GetCost(GIBaseProduct product);

		public abstract List<GIQuantifiedGameItemReference> GetPaymentItems(GIConversionProduct conversionProduct);

		public abstract string GetProductPrice(string productTag);
	}
}
