/*
 * Base for store products, built from one of three transport product kinds. Conversion and
 * transaction products fill the purchased items and look up their reward id among built rewards.
 * Advertising products have no purchased items and no reward, and are never badged. Every kind
 * keeps the title, description, icon URL, special-reveal flag and localization keys. Most fields
 * are readonly, so Copy can replace only the localization map and the base-item fields.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util.Collections;
using global::Pepe.Client.Services.Transport.Data.Game.Item;
using global::Pepe.Client.Services.Transport.Data.Game.Item.Store.Product;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	public abstract class GIBaseProduct : GIBaseItem, ILocalizableItem
	{
		/// <summary>
		/// Null for advertising products. The other kinds get one wrapper per transport reference,
		/// in source order.
		/// </summary>
		public readonly List<GIQuantifiedGameItemReference> PurchasedItems;
		public readonly GIReward RewardReference;
		public readonly string ProductTitle;
		public readonly string ProductDescription;
		public readonly bool IsBadged;
		public readonly bool HasSpecialReveal;
		public readonly string IconUrl;

		private Dictionary<string, string> _localizationMap;

		protected
			GIBaseProduct(Dictionary<string, GIReward> dataSource, TConversionProduct product)
			: base(product.Id, product.Name, product.RequiredPlayerLevel, product.AssetsMap)
		{
			// ToModel calls Select on the transport list directly, so a null PurchasedItems on the
			// product throws here.
			PurchasedItems = ToModel(product.PurchasedItems);

			// RewardReference stays null when there is no lookup, no reward id, or an id missing
			// from the lookup.
			GIReward reward;
			if (dataSource != null &&
				product.RewardReference != null &&
				dataSource.TryGetValue(product.RewardReference, out reward))
			{
				RewardReference = reward;
			}

			IconUrl = product.IconUrl;
			ProductTitle = product.ProductTitle;
			ProductDescription = product.ProductDescription;
			IsBadged = product.IsBadged;
			HasSpecialReveal = product.SpecialReveal;
			_localizationMap = product.LocalizationKeysMap;
		}

		/// <summary>
		/// Same steps as the conversion constructor, applied to a transaction product.
		/// </summary>
		protected
			GIBaseProduct(Dictionary<string, GIReward> dataSource, TTransactionProduct product)
			: base(product.Id, product.Name, product.RequiredPlayerLevel, product.AssetsMap)
		{
			PurchasedItems = ToModel(product.PurchasedItems);

			GIReward reward;
			if (dataSource != null &&
				product.RewardReference != null &&
				dataSource.TryGetValue(product.RewardReference, out reward))
			{
				RewardReference = reward;
			}

			IconUrl = product.IconUrl;
			ProductTitle = product.ProductTitle;
			ProductDescription = product.ProductDescription;
			IsBadged = product.IsBadged;
			HasSpecialReveal = product.SpecialReveal;
			_localizationMap = product.LocalizationKeysMap;
		}

		/// <summary>
		/// Advertising products skip the reward lookup entirely, so this constructor takes no
		/// lookup argument.
		/// </summary>
		protected GIBaseProduct(TAdvertisingProduct product)
			: base(product.Id, product.Name, product.RequiredPlayerLevel, product.AssetsMap)
		{
			IconUrl = product.IconUrl;
			PurchasedItems = null;
			RewardReference = null;
			ProductTitle = product.ProductTitle;
			ProductDescription = product.ProductDescription;
			IsBadged = false;
			HasSpecialReveal = product.SpecialReveal;
			_localizationMap = product.LocalizationKeysMap;
		}

		private static List<GIQuantifiedGameItemReference> ToModel(
			IEnumerable<TQuantifiedGameItemReference> items)
		{
			// ToList builds the list once, here, rather than re-running the projection each time
			// it is read.
			return items.Select(s => new GIQuantifiedGameItemReference(s)).ToList();
		}

		/// <summary>
		/// Returns an empty string when there is no map, and null when the key is absent.
		/// </summary>
		public string GetLocalizationKey(string keyType)
		{
			if (_localizationMap == null)
			{
				return string.Empty;
			}

			string locKey;
			_localizationMap.TryGetValue(keyType, out locKey);
			return locKey;
		}

		public override void Copy(GIModel newItem)
		{
			var item = newItem as GIBaseProduct;
			if (item == null)
			{
				return;
			}

			// Readonly fields cannot be reassigned outside a constructor, so only this map and the
			// base fields change.
			_localizationMap = item._localizationMap;

			base.Copy(item);
		}

		/// <summary>
		/// Returns the first purchased item whose id equals the argument, or null when nothing
		/// matches. The string comparison is ordinal. The guard covers advertising products, whose
		/// list is null.
		/// </summary>
		public GIQuantifiedGameItemReference GetPurchasedItemById(string id)
		{
			GIQuantifiedGameItemReference reference = null;

			if (!PurchasedItems.IsNullOrEmpty())
			{
				for (var i = 0; i < PurchasedItems.Count; i++)
				{
					GIQuantifiedGameItemReference ref2 = PurchasedItems[i];
					if (ref2.ItemId == id)
					{
						reference = ref2;
						break;
					}
				}
			}

			return reference;
		}
	}
}
