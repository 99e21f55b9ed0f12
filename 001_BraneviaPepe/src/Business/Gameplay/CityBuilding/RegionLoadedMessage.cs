/*
 * Message that carries a RegionManager reference to its receivers.
 */
namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public class RegionLoadedMessage
    {
        public RegionManager RegionManager;
    }
}
