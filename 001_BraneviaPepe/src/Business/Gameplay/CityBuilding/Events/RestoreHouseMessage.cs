/*
 * Requests restoring a house item and flags whether the request comes from the task manager.
 */
namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Events
{
    public class RestoreHouseMessage
    {
        public string GameItemID;
        public bool RestoringFromTaskManager;
    }
}
