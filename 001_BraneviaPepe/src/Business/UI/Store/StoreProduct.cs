/*
 * Wraps a prioritized model reference and looks up its game item as a base product the first time
 * it is needed.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Prioritization;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Store
{
	public class StoreProduct : ProductReference
	{
		private GIBaseProduct _baseProduct;

		public StoreProduct(TPrioritizedModelReference reference) : base(reference) {}

		/// <summary>
		/// Resolved through the game-item facade on first read and then cached. If the lookup
		/// returns null, the next read tries again.
		/// </summary>
		public GIBaseProduct BaseProduct
		{
			get
			{
				return _baseProduct ??
					   (_baseProduct =
						   ServiceFactory.Instance
							   .Resolve<Core.PepePlatform.Facade.GameItemFacade>()
							   .GetGameItemById<GIBaseProduct>(ModelReferenceId, Core.PepePlatform.Services.GameItem.GameItemType.Unknown));
			}
		}
	}
}
