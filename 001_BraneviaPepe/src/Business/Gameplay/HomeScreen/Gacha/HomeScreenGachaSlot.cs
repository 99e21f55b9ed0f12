/*
 * Home-screen slot for the gacha screen: on entering the home screen it shows the gacha
 * notification badge value, and a click switches the UI to the "GACHA" state. IsUnlocked always
 * returns true, so the badge is refreshed on every entry.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.UI.Common;
using Branevia.Pepe.Business.UI.Gacha;
using Branevia.Pepe.Common.Events;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Gacha
{
    public class HomeScreenGachaSlot : BaseHomeScreenSlot
    {
        private InventoryFacade _inventoryFacade;

        protected override void OnEnterHomeScreen()
        {
            base.OnEnterHomeScreen();

            if (IsUnlocked())
            {
                // Asks for the root gacha badge value, with no id and false as the second
                // argument.
                var notificationValue = NotificationBadgeManager.Instance.GetNotificationValue<GachasNotificationBadgeNode>(null, false);
                SetSingleNotificationBadgeValue(notificationValue);
            }
        }

        protected override void DoClick()
        {
            base.DoClick();
            Branevia.UI.Base.UIManager.Instance.ChangeState("GACHA");
        }

        public override bool IsUnlocked()
        {
            return true;
        }
    }
}
