/*
 * Serializable pair of an item id and an integer amount.
 */
using System;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes
{
    [Serializable]
    public class GIRecipeIngredient
    {
        public string ItemId;
        public int Amount;
    }
}
