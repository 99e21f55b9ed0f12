/*
 * Shows a badge value of 1 for one gacha only when three things hold: it is not the tutorial
 * gacha, it appears among the active gachas the provider reports, and a matching open-gacha recipe
 * passes RecipeChecker.CanPurchase. Otherwise the value is 0. The matching recipe is chosen once
 * in the constructor. The value is computed at construction and again on each UpdateNode call.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.PrioritizedModelReference;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class GachaNotificationBadgeNode : NotificationBadgeNode
    {
        private readonly GIGacha _giGacha;
        private readonly GIRecipeOpenGacha _recipe;
        private readonly IActiveGachaNotificationBadgeProvider _gachaProvider;

        public GachaNotificationBadgeNode(IActiveGachaNotificationBadgeProvider gachaProvider, GIGacha giGacha, List<GIModel> openGachaRecipes) : base(giGacha.Id)
        {
            _giGacha = giGacha;
            _gachaProvider = gachaProvider;
            // Takes the first recipe, in list order, whose ApplicableToHash contains this gacha's
            // HashId, and skips entries that are not GIRecipeOpenGacha. If nothing matches,
            // _recipe stays null and the value stays 0.
            for (var i = 0; i < openGachaRecipes.Count; i++)
            {
                var recipe = openGachaRecipes[i] as GIRecipeOpenGacha;
                if (recipe != null && recipe.ApplicableToHash.Contains(_giGacha.HashId))
                {
                    _recipe = recipe;
                    break;
                }
            }
            
            UpdateNotificationValue();
        }

        protected override void UpdateNode(List<PlayerItem> newItems,
            List<string> removedItemIds)
        {
            UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {   
            // _recipe is checked before CanPurchase, so a gacha without a recipe never reaches the
            // purchase check.
            _notificationValue = IsGachaActive() && _recipe != null && Gameplay.RecipeChecker.RecipeChecker.CanPurchase(_recipe) ? 1 : 0;
        }

        private bool IsGachaActive()
        {
            //Do not add the notification if the gacha is the tutorial gacha
            if (_giGacha.IsTutorialGacha)
            {
                return false;
            }
            
            var itemIndex = 0;
            // Walks every prioritization, every group and every model reference list, and stops at
            // the first reference whose Model is this same _giGacha object.
            var playerItemGachaPrioritizationList = _gachaProvider.GetActiveGachas();
            while (itemIndex < playerItemGachaPrioritizationList.Count)
            {
                var gachaPrioritization = playerItemGachaPrioritizationList[itemIndex];
            
                var groupIndex = 0;
                while (groupIndex < gachaPrioritization.GachaPrioritizedModelGroups.Count)
                {
                    var group = gachaPrioritization.GachaPrioritizedModelGroups[groupIndex];

                    foreach (var prioritizedModelList in group.PrioritizedModelReferences)
                    {
                        var modelList = prioritizedModelList.Value.ModelReferences;
                        foreach (var modelReference in modelList)
                        {
                            if (modelReference.Model == _giGacha)
                            {
                                return true;
                            }
                        }
                    }

                    groupIndex++;
                }

                itemIndex++;
            }

            return false;
        }
    }
}
