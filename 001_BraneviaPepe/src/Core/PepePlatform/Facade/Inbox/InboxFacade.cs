/*
 * Keeps the last inbox container the service delivered and the selected message, and raises events
 * when a message is selected, read, claimed or found expired. The service is resolved on first
 * use, and this facade subscribes to its update event then, so both pushed updates and GetMessages
 * results pass through OnInboxUpdated. Status changes are made on the item objects themselves, and
 * reads and claims only after the service reports success. Expiry is judged against server time.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Inbox;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Inbox
{
    /// <summary>
    /// The player's inbox as the screens see it: the messages, the one selected, and reading and
    /// claiming them through the inbox service.
    /// </summary>
    public class InboxFacade
    {
        private BaseInboxService _service;
        private InboxContainer _container;
        private InboxItem _selected;

        public event Action<InboxItem> OnSelectedMessage;
        public event Action<InboxItem> OnReadMessage;
        public event Action<InboxItem> OnClaimedMessage;
        public event Action<InboxItem> OnMessageExpired;

        private BaseInboxService Service
        {
            get
            {
                // Resolved and subscribed once; a second subscription would run OnInboxUpdated
                // twice per update.
                if (_service == null)
                {
                    _service = ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseInboxService>();
                    _service.InboxUpdateEvent += OnInboxUpdated;
                }

                return _service;
            }
        }

        public bool IsFeatureAvailable
        {
            get { return Service.IsFeatureAvailable; }
        }

        public void GetMessages(Action<InboxContainer> callback)
        {
            Service.GetMessages(container =>
            {
                // The container is stored and expired items are marked before the caller's
                // callback sees it.
                OnInboxUpdated(container);
                if (callback != null)
                {
                    callback(container);
                }
            });
        }

        public void SelectMessage(InboxItem message)
        {
            _selected = message;
            // Expires before the selection event so listeners see the message already marked
            // Expired; a null message clears the selection.
            if (message != null && IsExpired(message))
            {
                Expire(message);
            }

            if (OnSelectedMessage != null)
            {
                OnSelectedMessage(message);
            }
        }

        public InboxItem GetSelectedMessage()
        {
            return _selected;
        }

        /// <summary>
        /// Marks an unread message read, on the server and then here.
        /// </summary>
        public void ReadMessage(InboxItem message)
        {
            // Read, claimed and expired messages are left alone, so no server call is made for
            // them.
            if (message == null || message.MessageStatus != EInboxMessageStatus.Unread)
            {
                return;
            }

            Service.ReadMessage(message.Id, () =>
            {
                message.MessageStatus = EInboxMessageStatus.Read;
                if (OnReadMessage != null)
                {
                    OnReadMessage(message);
                }
            });
        }

        /// <summary>
        /// Claims the rewards of a message; the drops go to onSuccess, a failure calls onError.
        /// </summary>
        public void Claim(InboxItem message, Action<List<GIItemDropEntity>> onSuccess, Action onError)
        {
            // The message must not be null; its status becomes Claimed only in the success path.
            Service.ClaimMessage(message.Id, drops =>
            {
                message.MessageStatus = EInboxMessageStatus.Claimed;
                if (OnClaimedMessage != null)
                {
                    OnClaimedMessage(message);
                }

                if (onSuccess != null)
                {
                    onSuccess(drops);
                }
            }, error =>
            {
                // The service's error value is not passed on; onError takes no arguments.
                if (onError != null)
                {
                    onError();
                }
            });
        }

        /// <summary>
        /// True when a message that has not expired still holds rewards to claim.
        /// </summary>
        public bool HasClaimableMessages()
        {
            // False until a container has arrived, and after a null one.
            if (_container == null)
            {
                return false;
            }

            foreach (var item in _container.Items)
            {
                if (IsClaimable(item))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsClaimable(InboxItem item)
        {
            return item.ClaimableItems != null && item.ClaimableItems.Count > 0 &&
                   item.MessageStatus != EInboxMessageStatus.Claimed && item.MessageStatus != EInboxMessageStatus.Expired &&
                   !IsExpired(item);
        }

        /// <summary>
        /// An ExpirationTime of 0 or less never expires. Example: ExpirationTime 1000 with server
        /// time 1000 counts as expired.
        /// </summary>
        private static bool IsExpired(InboxItem item)
        {
            return item.ExpirationTime > 0 && item.ExpirationTime <= ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime();
        }

        private void OnInboxUpdated(InboxContainer container)
        {
            _container = container;
            if (container == null)
            {
                return;
            }

            foreach (var item in container.Items)
            {
                // Items already marked Expired are skipped, so OnMessageExpired is not raised
                // again for them.
                if (item.MessageStatus != EInboxMessageStatus.Expired && IsExpired(item))
                {
                    Expire(item);
                }
            }
        }

        private void Expire(InboxItem item)
        {
            item.MessageStatus = EInboxMessageStatus.Expired;
            if (OnMessageExpired != null)
            {
                OnMessageExpired(item);
            }
        }
    }
}
