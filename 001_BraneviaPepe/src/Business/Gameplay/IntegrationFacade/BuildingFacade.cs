/*
 * Indexes every building game item by its Id and pairs each one with the recipes that apply to it.
 * The constructor matches recipes to buildings by comparing each recipe's ApplicableToHash entries
 * with the building's HashId. Acquire recipes must be indexed before upgrade recipes, because each
 * upgrade is attached to a container that an acquire recipe created. The query methods only read
 * the index. A NewBuildingMessage unlocks the matching entry.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;

// ReSharper disable once CheckNamespace
namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public class BuildingFacade
    {
        /// <summary>
        /// Holds an association between the Game Contents and Player Data related to a building.
        /// The key is the associated GIBuilding.Id.
        /// </summary>
        private readonly Dictionary<string, BuildingDataInfo> _buildingInfoList = new Dictionary<string, BuildingDataInfo>();

        /// <summary>
        /// Although this is a struct, UpgradeBuilding is a shared list reference, so adding to the
        /// copy returned by the dictionary indexer still changes the stored list.
        /// </summary>
        private struct BuildingRecipesContainer
        {
            public readonly GIRecipeAcquireBuilding AcquireBuilding;
            public readonly List<GIRecipeUpgradeBuilding> UpgradeBuilding;

            public BuildingRecipesContainer(GIRecipeAcquireBuilding acquireBuilding)
            {
                AcquireBuilding = acquireBuilding;
                UpgradeBuilding = new List<GIRecipeUpgradeBuilding>();
            }
        }

        public BuildingFacade(InventoryFacade inventoryFacade, GameItemFacade gameItemFacade, CharacterFacade characterFacade)
        {
            List<GIRecipeAcquireBuilding> acquireRecipeList = gameItemFacade.GetGameItemsByType<GIRecipeAcquireBuilding>();
            List<GIRecipeUpgradeBuilding> upgradeRecipeList = gameItemFacade.GetGameItemsByType<GIRecipeUpgradeBuilding>();
            List<GIBuilding> buildingList = gameItemFacade.GetGameItemsByType<GIBuilding>(GameItemType.Building);

            // Keyed by building hash, which lets each GIBuilding find its recipes through its
            // HashId.
            Dictionary<int, BuildingRecipesContainer> buildingRecipe = new Dictionary<int, BuildingRecipesContainer>();
            
            foreach(GIRecipeAcquireBuilding recipe in acquireRecipeList)
            {
                foreach (int hash in recipe.ApplicableToHash)
                {
                    // Add throws if two acquire recipes share a hash, so at most one acquire
                    // recipe applies to each building.
                    buildingRecipe.Add(hash, new BuildingRecipesContainer(recipe));
                }
            }

            foreach (GIRecipeUpgradeBuilding recipe in upgradeRecipeList)
            {
                foreach (int hash in recipe.ApplicableToHash)
                {
                    // The indexer throws KeyNotFoundException if an upgrade recipe targets a hash
                    // with no acquire recipe.
                    buildingRecipe[hash].UpgradeBuilding.Add(recipe);
                }
            }

            for (int i = 0; i < buildingList.Count; ++i)
            {
                GIBuilding buildingGameItem = buildingList[i];

                BuildingRecipesContainer recipesContainer;
                // Buildings with no matching hash still get an entry, with null acquire and
                // upgrade recipes.
                if(buildingRecipe.TryGetValue(buildingGameItem.HashId, out recipesContainer))
                {
                    // Add throws on a duplicate building Id.
                    _buildingInfoList.Add(buildingGameItem.Id, new BuildingDataInfo(inventoryFacade, gameItemFacade, characterFacade, recipesContainer.AcquireBuilding, recipesContainer.UpgradeBuilding, buildingGameItem));

                }
                else
                {
                    _buildingInfoList.Add(buildingGameItem.Id, new BuildingDataInfo(inventoryFacade, gameItemFacade, characterFacade, null, null, buildingGameItem));
                }            
            }
    
            MessageRouter.AddListener<NewBuildingMessage>(OnNewBuildingMessageReceived);
        }

        /// <summary>
        /// The listener is removed only when the garbage collector runs this finalizer.
        /// </summary>
        ~BuildingFacade()
        {
            MessageRouter.RemoveListener<NewBuildingMessage>(OnNewBuildingMessageReceived);
        }

        /// <summary>
        /// It returns all BuildingInfo according with the specified subtype.
        /// </summary>
        /// <param name="subtype">The subtype desired</param>
        public List<BuildingDataInfo> GetBuildingsList(EBuildingSubtype subtype)
        {
            List<BuildingDataInfo> buildingsList = new List<BuildingDataInfo>();

            foreach(var buildingInfo in _buildingInfoList)
            {
                // All skips filtering. For example, asking for a subtype that no building has
                // returns an empty list.
                if (subtype != EBuildingSubtype.All && buildingInfo.Value.GameItem.SubType != subtype)
                {
                    continue;
                }

                buildingsList.Add(buildingInfo.Value);
            }

            return buildingsList;
        }

        public List<BuildingDataInfo> GetBuildingsListByRegionId(string regionId)
        {
            var filteredBuildings = new List<BuildingDataInfo>();

            // Starts from every building, then keeps those whose RelatedRegionList contains
            // regionId.
            var buildingsList = GetBuildingsList(EBuildingSubtype.All);
            for (int i = 0; i < buildingsList.Count; i++)
            {
                if (buildingsList[i].GameItem.RelatedRegionList.Contains(regionId))
                {
                    filteredBuildings.Add(buildingsList[i]);
                }
            }

            return filteredBuildings;
        }

        public BuildingDataInfo GetBuildingByGameItemId(string itemId)
        {
            BuildingDataInfo info;
            // Leaves info null when no building has that Id, so callers receive null.
            _buildingInfoList.TryGetValue(itemId, out info);
            return info;
        }



        //
        // CALLBACKS
        //
        private void OnNewBuildingMessageReceived(NewBuildingMessage newBuildingMessage)
        {
            BuildingDataInfo buildingData;
            // The message's ItemId is looked up as a GIBuilding Id; messages for unknown Ids are
            // ignored.
            if (_buildingInfoList.TryGetValue(newBuildingMessage.NewItem.ItemId, out buildingData))
            {
                // The as cast passes null when NewItem is not a PlayerItemBuilding.
                buildingData.Unlock(newBuildingMessage.NewItem as Inventory.PlayerItemBuilding);
            }
        }
    }
}
