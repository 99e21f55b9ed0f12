/*
 * Leaf badge for one bank slot, keyed by the bank's game item id, whose value is worked out from
 * the slot's status on every update.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class BankNotificationBadgeNode: NotificationBadgeNode
    {
        /// <summary>
        /// Its Status, and for some statuses its crate, is read again on every update.
        /// </summary>
        private readonly BankDataInfo _bankDataInfo;

        public BankNotificationBadgeNode(BankDataInfo bankDataInfo) 
            : base(bankDataInfo.GameItem.Id)
        {
            _bankDataInfo = bankDataInfo;
            UpdateNotificationValue();
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {
            // Lost, Revenge and UnderAttack always show 1.
            switch (_bankDataInfo.Status)
            {
                case BankSlotStatus.Lost:
                case BankSlotStatus.Revenge:
                case BankSlotStatus.UnderAttack:
                    _notificationValue = 1;
                    break;
                case BankSlotStatus.Busy:
                case BankSlotStatus.Contested:
                    // Busy or Contested slots show 1 once the crate's time to open is zero or
                    // less; a time of 0 gives 1, a time of 30 gives 0.
                    _notificationValue = (_bankDataInfo.GetCrate().GetTimeToOpen() <= 0) ? 1 : 0;
                    break;
                // Locked, Available, None and any other status show 0.
                case BankSlotStatus.Locked:
                case BankSlotStatus.Available:
                case BankSlotStatus.None:
                default:
                    _notificationValue = 0;
                    break;
            }
        }
    }
}
