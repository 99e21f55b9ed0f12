/*
 * Schedules a single local notification for when the last mission ends. OnExit takes the largest
 * CompleteMillis among the player's action items and skips scheduling when there are none. It
 * converts the gap to server time into whole seconds. Every returned item must be a
 * PlayerItemAction, or Cast throws.
 */
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Notifications
{
    public class MissionNotificationWorker : INotificationWorker
    {
        private readonly InventoryFacade _inventoryFacade;
        private readonly GlobalTimeFacade _globalTimeFacade;

        public MissionNotificationWorker()
        {
            _inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            _globalTimeFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
        }

        public override void OnEnter(string arguments)
        {
        }

        public override void OnExit()
        {
            long maximumEndTime = _inventoryFacade.GetItemsByType(Business.Gameplay.Inventory.Enumerations.EPlayerItemType.Action)
                .Cast<PlayerItemAction>().Select(i => i.CompleteMillis).DefaultIfEmpty(0).Max();

            if (maximumEndTime <= 0)
                return;

            // Division truncates toward zero: an end of 1,090,500 ms against a server time of
            // 1,000,000 gives 90 seconds.
            int secondsUntilShown = (int)((maximumEndTime - _globalTimeFacade.ServerTime()) / 1000.0d);

            NotificationSystem.ScheduleNotification("All your characters' missions have been completed. Come get their rewards!",
                                                    secondsUntilShown);
        }
    }
}
