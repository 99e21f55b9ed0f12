/*
 * Names gacha spin styles: slow or normal, with or without bounce, plus jackpot.
 */
namespace Branevia.Pepe.Business.Gameplay.Gacha.Enumerations
{
    public enum EGachaBehavior
    {
        SpinSlow,
        SpinSlowBounce,
        SpinNormal,
        SpinNormalBounce,
        Jackpot
    }
}
