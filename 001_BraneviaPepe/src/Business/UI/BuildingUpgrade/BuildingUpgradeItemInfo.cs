/*
 * The data passed to BuildingUpgradeItemViewModel.SetData for one upgrade row: its zero-based
 * index, the building's current level, recipe and building data.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;

namespace Branevia.Pepe.Business.UI.BuildingUpgrade
{
    public class BuildingUpgradeItemInfo
    {
        public int Index;
        public int CurrentLevel;
        public GIRecipe Recipe;
        public BuildingDataInfo BuildingData;
    }
}
