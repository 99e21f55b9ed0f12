/*
 * Pairs an item id with the amount of it a recipe needs.
 */
namespace Branevia.Pepe.Business.Gameplay.StoreLink
{
    public class RecipeRequiredItem
    {
        public string ItemId;
        public int Amount;
    }
}
