/*
 * Store categories starting with Gold at 0; the ten GenericStore members follow League at 6, so
 * GenericStore1 is 7 and GenericStore10 is 16.
 */
namespace Branevia.Pepe.Business.Gameplay.RecipeChecker
{
    public enum EStoreElement 
    {
        Gold = 0,
        Gem,
        NormalTicket,
        GoldenTicket,
        SpecialOffer,
        Toon,
        League,
        GenericStore1,
        GenericStore2,
        GenericStore3,
        GenericStore4,
        GenericStore5,
        GenericStore6,
        GenericStore7,
        GenericStore8,
        GenericStore9,
        GenericStore10
    }
}
