/*
 * Exposes an item name and a map from EAssetType to asset strings.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.AssetMapHolder
{
	public interface IAssetMapHolder
	{
		string ItemName { get; }
		Dictionary<EAssetType, string> AssetsMap { get; }
	}
}
