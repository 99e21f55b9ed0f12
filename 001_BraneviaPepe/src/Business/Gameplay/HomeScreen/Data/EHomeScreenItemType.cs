/*
 * Names each kind of interactive home screen item, from alliance and battle through store, wheel
 * and video ads.
 */
namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Data
{
    public enum EHomeScreenItemType
    {
        Alliance,
        Battle,
        Bank,
        DailyChallenges,
        EventCarousel,
        MarvinInvasion,
        Store,
        Wheel,
        VideoAds,
        EventCampaign,
    }
}
