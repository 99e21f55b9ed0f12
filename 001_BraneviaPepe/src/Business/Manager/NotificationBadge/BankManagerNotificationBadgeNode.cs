/*
 * Groups the bank badges: one BankNotificationBadgeNode per slot returned by the given BankFacade,
 * plus an available-crate node and a defense-log node, with this node reporting their sum.
 */
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class BankManagerNotificationBadgeNode : NotificationBadgeNode
    {
        public BankManagerNotificationBadgeNode(BankFacade bankFacade)
            : base(null)
        {
            // The child set is fixed here, so slots returned later get no node from this class.
            using (var pooledBankDataList = PooledList<BankDataInfo>.Get())
            {
                bankFacade.GetAllBanksNonAlloc(pooledBankDataList);

                for (var i = 0; i < pooledBankDataList.Count; i++)
                {
                    AddChild(new BankNotificationBadgeNode(pooledBankDataList[i]));
                }
            }

            AddChild(new AvailableCrateNotificationBadgeNode());
            AddChild(new DefenseLogNotificationBadgeNode());
        }

        /// <summary>
        /// No value of its own; UpdateStructure still passes each update on to every child.
        /// </summary>
        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        { }

    }
}
