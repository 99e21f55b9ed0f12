/*
 * Immutable pair of item id and amount, built directly or from a transport reference's identifier
 * and amount. The constructor also builds a RecipeIngredient from the same two values once; since
 * every field is readonly, both views stay equal afterwards. ToString prints the id and amount.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;

using Pepe.Client.Services.Transport.Data.Game.Item;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    public class GIQuantifiedGameItemReference
    {
        public readonly string   ItemId;
        public readonly int      Amount;
        public readonly RecipeIngredient RecipeIngredient;

        public GIQuantifiedGameItemReference(TQuantifiedGameItemReference reference)
            : this(reference.ItemIdentifier, reference.ItemAmount) { }

        public GIQuantifiedGameItemReference(string itemId, int amount)
        {
            ItemId = itemId;
            Amount = amount;
            RecipeIngredient = new RecipeIngredient {ItemId = ItemId, Amount = Amount};
        }

        public override string ToString()
        {
            return string.Format("[GIQuantifiedGameItemReference: ItemId={0}, Amount={1}]", ItemId, Amount);
        }
    }
}
