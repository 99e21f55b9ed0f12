/*
 * Home screen slot for the shop: a click opens the generic shop state. While the home screen is
 * shown, the slot listens for inventory messages and refreshes its badge from the shop
 * notification node. The listener is added on entry and removed before leaving or on destroy.
 */
#region Imports


using Branevia.Messaging;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.UI.Base;

#endregion

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Shop
{
    public class HomeScreenShopSlot : BaseHomeScreenSlot
    {
        protected override void OnEnterHomeScreen()
        {
            // Added on every entry and removed on every leave, so repeated visits do not stack
            // handlers as long as each entry is followed by a leave.
            MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryUpdate);
            base.OnEnterHomeScreen();
            RefreshNotificationValue();
        }

        protected override void DoClick()
        {
            base.DoClick();
            UIManager.Instance.ChangeState("SHOP_GENERIC");
        }

        public override bool IsUnlocked()
        {
            return true;
        }

        private void OnInventoryUpdate(InventoryItemsMessage obj)
        {
            RefreshNotificationValue();
        }

        private void RefreshNotificationValue()
        {
            if (IsUnlocked())
            {
                // The shop node is queried with a null id and false, unlike the chapter-specific
                // queries used by other slots.
                var notificationValue = NotificationBadgeManager.Instance.GetNotificationValue<ShopNotificationBadgeNode>(null, false);
                SetSingleNotificationBadgeValue(notificationValue);
            }
        }

        protected override void OnBeforeLeaveHomeScreen()
        {
            MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryUpdate);
        }

        protected override void OnDestroy()
        {
            // Also removed here because the object can be destroyed while the home screen is still
            // shown, when OnBeforeLeaveHomeScreen never ran.
            MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryUpdate);
        }
    }
}
