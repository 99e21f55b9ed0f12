/*
 * Leaf badge that shows 1 only when the delivery system has a crate available and at least one
 * bank slot is free to take it; the value is recomputed at construction and on each UpdateNode.
 */
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Frictionless;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class AvailableCrateNotificationBadgeNode : NotificationBadgeNode
    {
        public AvailableCrateNotificationBadgeNode()
            : base(null)
        {
            UpdateNotificationValue();
        }

        protected override void UpdateNode(List<Gameplay.Inventory.PlayerItem> newItems, List<string> removedItemIds)
        {
            UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {
            var hasEmptySlot = false;
            // The pooled list goes back to the pool when the using block ends, so no reference to
            // it may be kept.
            using (var pooledBankDataList = PooledList<BankDataInfo>.Get())
            {
                ServiceFactory.Instance.Resolve<BankFacade>().GetAllBanksNonAlloc(pooledBankDataList);

                for (var i = 0; i < pooledBankDataList.Count; i++)
                {
                    // Stops at the first Available slot, since one free slot is enough.
                    if (pooledBankDataList[i].Status == BankSlotStatus.Available)
                    {
                        hasEmptySlot = true;
                        break;
                    }
                }
            }

            var deliveryFacade = ServiceFactory.Instance.Resolve<DeliverySystemFacade>();

            // Both conditions must hold: a crate with every slot busy gives 0, and so do free
            // slots with no crate.
            _notificationValue = (deliveryFacade.HasCrateAvailable && hasEmptySlot) ? 1 : 0;
        }
    }
}
