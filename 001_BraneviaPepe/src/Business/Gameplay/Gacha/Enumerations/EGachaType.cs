/*
 * Names the gacha tiers: normal, paid and premium.
 */
namespace Branevia.Pepe.Business.Gameplay.Gacha.Enumerations
{
    public enum EGachaType
    {
        Normal,
        Paid,
        Premium
    }
}
