/*
 * Describes one place a game item can come from, built from either a reverse-lookup transport
 * target or a store product.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.ReverseLookup;

namespace Branevia.Pepe.Core.PepePlatform.Services.ResourceSearch
{
	public class ItemSource
	{
		public string DeepLink { get; private set; }
		public string IconUrl { get; private set; }
		public string LocalizedDescription { get; private set; }
		public string LocalizedTitle { get; private set; }

		public ESourceType Type;

		public GIModel Source;

		public PlayerModel SourcePlayerModel;

		public List<object> RelatedItems;

		public ItemSource()
		{
		}

		public ItemSource( TReverseLookupTarget original )
		{
			this.DeepLink = original.DeepLink;
			this.IconUrl = original.IconUrl;
			this.LocalizedDescription = original.LocalizedDescription;
			this.LocalizedTitle = original.LocalizedTitle;
			// Only the four text fields are copied; Source, SourcePlayerModel and RelatedItems
			// stay null.
			this.Type = ESourceType.ReverseLookupFallback;
		}

		public ItemSource( PlayerItem playerItem, GIBaseProduct product, string storeName )
		{
			this.Type = ESourceType.StoreProduct;
			this.Source = product;
			this.IconUrl = product.IconUrl;
			this.SourcePlayerModel = playerItem;
			// The store name becomes the title, and DeepLink and LocalizedDescription stay null.
			// The player item is stored as its PlayerModel.
			this.LocalizedTitle = storeName;
		}
	}
}
