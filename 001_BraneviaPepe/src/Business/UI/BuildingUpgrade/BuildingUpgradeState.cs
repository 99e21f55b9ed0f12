/*
 * The building upgrade UI is either idle or waiting for the server.
 */
namespace Branevia.Pepe.Business.UI.BuildingUpgrade
{
    public enum BuildingUpgradeState
    {
        Idle,
        WaitingForServer
    }
}
