/*
 * Describes one material needed to evolve a character. The constructor looks up the material's
 * game item and applies any override for this character to get the real material id. It wraps that
 * id and the required amount in a MaterialDataInfo, which supplies the owned quantity, the
 * required quantity and the enough check. Gold is flagged at build time so its label shows only
 * the cost. FindMaterial sends gold to the gold store entry and any other material to the resource
 * search, while the static FindMaterials searches for a whole list at once.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.UI.CharacterEvolution.Model
{
    public class MaterialRequirementModel
    {
        private readonly MaterialDataInfo _materialDataInfo;

        private readonly ResourceSearchFacade _resourceSearchFacade;
        private readonly InventoryFacade _inventoryFacade;
        private readonly StoreLinkFacade _storeLinkFacade;
        private readonly bool _isGold;
        public MaterialRequirementModel(CharacterDataInfo characterInfo, string gameItemId, int requiredAmount, ResourceSearchFacade resourceSearchFacade, InventoryFacade inventoryFacade, StoreLinkFacade storeLinkFacade, GameItemFacade gameItemFacade)
        {
            _resourceSearchFacade = resourceSearchFacade;
            _inventoryFacade = inventoryFacade;
            _storeLinkFacade = storeLinkFacade;

            // Only a GIGenericItem result is used; for anything else _materialDataInfo stays
            // unassigned, so the properties below rely on gameItemId naming a generic item.
            var material = gameItemFacade.GetGameItemById(gameItemId, GameItemType.Unknown) as GIGenericItem;
            if (material != null)
            {
                // The character's game item id can pick an override material, so the id stored
                // here, not gameItemId, is what Id, the gold test and the searches use.
                var materialId = material.GetOverrideForItem(characterInfo.GameItem.Id);
                _materialDataInfo = new MaterialDataInfo(materialId, requiredAmount, _inventoryFacade, gameItemFacade);
                _isGold = _inventoryFacade.Currency.GoldId == materialId;
            }
            _resourceSearchFacade = resourceSearchFacade;
            _storeLinkFacade = storeLinkFacade;
            _inventoryFacade = inventoryFacade;
        }

        public int OwnedAmount
        {
            get { return _materialDataInfo.UserQuantity; }
        }

        public string Id
        {
            get { return _materialDataInfo.MaterialId; }
        }

        public int RequiredAmount
        {
            get { return _materialDataInfo.RequiredQuantity; }
        }

        public string AmountLabel
        {
            // Gold shows just the cost, e.g. "500"; other materials show owned over required, so 3
            // owned of 5 needed gives "3/5".
            get { return _isGold ? RequiredAmount.ToString() : string.Format("{0}/{1}", OwnedAmount, RequiredAmount);  }
        }

        public bool HasEnough
        {
            get { return _materialDataInfo.HasEnough(); }
        }

        public GIBaseItem GameItem
        {
            get { return _materialDataInfo.GameItem; }
        }

        public void FindMaterial()
        {
            if(_materialDataInfo.MaterialId == _inventoryFacade.Currency.GoldId)
            {
                _storeLinkFacade.LinkToStore(EStoreElement.Gold);
            }
            else {
                // Passes the full required quantity, not the amount still missing.
                var items = new Dictionary<string, int>() { { _materialDataInfo.MaterialId, _materialDataInfo.RequiredQuantity } };
                _resourceSearchFacade.FindResources(items);
            }
        }

        public static void FindMaterials(List<MaterialRequirementModel> materials, ResourceSearchFacade resourceSearchFacade)
        {
            var items = new Dictionary<string, int>();

            for (int i = 0; i < materials.Count; i++)
            {
                // Dictionary.Add throws ArgumentException if two entries share an Id; unlike
                // FindMaterial, gold is not sent to the store here.
                items.Add(materials[i].Id, materials[i].RequiredAmount);
            }
            resourceSearchFacade.FindResources(items);
        }
    }
}
