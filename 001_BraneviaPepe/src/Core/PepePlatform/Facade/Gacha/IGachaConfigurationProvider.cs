/*
 * Gacha configuration lookups keyed by tag: prioritized references, the gacha item and the next
 * one, a tag from a gacha id, and a default tag. RefreshGacha hands a list of player items to its
 * callback.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.PrioritizedModelReference;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Gacha
{
	public interface IGachaConfigurationProvider
	{
		PrioritizedModelReference GetGachaReferenceByTag(string gachaTag);
		string GetGachaTagByGachaId(string id);
		void RefreshGacha(System.Action<List<PlayerItem>> callback);
		string GetDefaultTag();
		List<PrioritizedModelReference> GetGachaReferences();
		GIGacha GetGachaByTag(string gachaTag);
		GIGacha GetNextGachaByTag(string gachaTag);
	}
}
