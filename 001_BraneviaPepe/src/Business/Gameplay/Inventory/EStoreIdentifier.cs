/*
 * Identifies each store section. The list holds None, the fixed stores such as buildings, gems,
 * potions and league, ten numbered generic stores, and the offerwall.
 */
namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    public enum EStoreIdentifier
    {
        None,
        Buildings,
        Crates,
        Gems,
        Gold,
        Tickets,
        Potions,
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
        GenericStore10,
        
        Offerwall
    }
}
