/*
 * Names banner styles: none, ribbon or timer.
 */
namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    public enum EBannerType
    {
        None,
        Ribbon,
        Timer
    }
}
