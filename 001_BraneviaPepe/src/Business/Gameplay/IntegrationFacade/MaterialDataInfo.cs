/*
 * Pairs a material game item with the amount a recipe requires, and compares that amount with what
 * the player holds. The held amount is read from the inventory on each UserQuantity access, so
 * HasEnough reflects the current inventory.
 */
using UnityEngine;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public class MaterialDataInfo
    {

        InventoryFacade _inventoryFacade;

        public MaterialDataInfo(GIBaseItem material, int requiredQuantity, InventoryFacade inventoryFacade)
        {
            this.RequiredQuantity = requiredQuantity;
            this.MaterialId = material.Id;
            this.GameItem = material;
            _inventoryFacade = inventoryFacade;
        }

        /// <summary>
        /// Resolves the material by id with GameItemType.Unknown, then delegates to the main
        /// constructor.
        /// </summary>
        public MaterialDataInfo(string materialId, int requiredQuantity, InventoryFacade inventoryFacade, GameItemFacade gameItemFacade)
             : this(gameItemFacade.GetGameItemById(materialId, GameItemType.Unknown), requiredQuantity, inventoryFacade)
        { }

        public int RequiredQuantity { get; set; }
        public string MaterialId { get; set; }
        public int UserQuantity { get { return _inventoryFacade.GetItemQuantity(MaterialId); } }
        public GIBaseItem GameItem { get; private set; }

        /// <summary>
        /// True when the held quantity meets or exceeds the requirement, e.g. 3 held for 3
        /// required.
        /// </summary>
        public bool HasEnough()
        {
            return UserQuantity >= RequiredQuantity;
        }
    }
}
