using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade.Inbox;
using Branevia.Pepe.Core.PepePlatform.Services.Inbox;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    /// <summary>
    /// Counts the inbox messages still unread or holding rewards to claim; OnChanged is raised each
    /// time the inbox service sends the inbox again, and as a message is read or claimed.
    /// </summary>
    public class InboxNotificationBadgeNode : NotificationBadgeNode
    {
        public event Action OnChanged;

        private InboxContainer _container;

        public InboxNotificationBadgeNode()
        {
            var service = ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseInboxService>(true);
            if (service != null)
            {
                service.InboxUpdateEvent += OnInboxUpdated;
            }

            // A message read or claimed counts again.
            var facade = ServiceFactory.Instance.Resolve<InboxFacade>();
            facade.OnReadMessage += message => OnInboxUpdated(_container);
            facade.OnClaimedMessage += message => OnInboxUpdated(_container);
        }

        private void OnInboxUpdated(InboxContainer container)
        {
            _container = container;
            int count = 0;
            if (container != null)
            {
                foreach (var item in container.Items)
                {
                    if (item.MessageStatus == EInboxMessageStatus.Unread || InboxFacade.IsClaimable(item))
                    {
                        count++;
                    }
                }
            }

            _notificationValue = count;
            if (OnChanged != null)
            {
                OnChanged();
            }
        }

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
        }
    }
}
