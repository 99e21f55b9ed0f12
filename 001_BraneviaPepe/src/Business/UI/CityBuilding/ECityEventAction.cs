/*
 * City event statuses, from Unknown at 0 to Locked at 7, and three notification actions: add,
 * remove and clear.
 */
namespace Branevia.Pepe.Business.UI.CityBuilding
{
    public enum ECityEventStatus
    {
        Unknown,
        Available,
        InProgress,
        Collect,
        CrateStolen,
        CrateContested,
        Homeless,
        Locked,
    }
    public enum ECityEventAction
    {
        AddNotification,
        RemoveNotification,
        ClearNotifications
    }
}
