/*
 * Sends get, read and claim inbox requests through PepePlatformFacade and turns the replies into
 * client models. A fetch converts the response into InboxMessage objects and reuses or creates one
 * InboxItem per message id in the _items cache. It then wraps them in an InboxContainer stamped
 * with server time, passes it to the caller and raises the inbox update event. A claim returns the
 * modified items as drop entities and also hands the response to the inventory cache update. Every
 * request error reaches the caller's error callback and is then reported as a critical Inbox
 * error.
 */
using System;
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Inbox;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.Inbox;
using Pepe.Client.Services.Transport.Inbox.Claim;
using Thrift.Protocol;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Core.PepePlatform.Services.Inbox
{
    public class InboxServiceOnline : BaseInboxService
    {
        /// <summary>
        /// Keyed by message id. Entries stay until Dispose, so repeated fetches return the same
        /// InboxItem objects, updated in place.
        /// </summary>
        private Dictionary<string, InboxItem> _items;
        
        public InboxServiceOnline (ClientServices pParent) : base(pParent) {}
        
        public override void GetMessages(
            Action<InboxContainer> callback, 
            Action<ErrorResponse> errorCallback = null)
        {
            PepePlatformFacade.Instance().MakeRequest
            (
                new GetPlayerInbox(
                    response => OnGetMessages(response, callback),
                    errorResponse => OnErrorCallback(errorCallback, errorResponse)),
                false
            );
        }

        public override void ReadMessage(
            string messageId,
            Action callback,
            Action<ErrorResponse> errorCallback = null)
        {
            var request = new TReadPlayerInboxMessageRequest
            {
                MessageId = messageId
            };
            
            var requestGetPlayerInbox = new ReadPlayerInboxMessage(
                request,
                response => OnReadMessage(callback),
                error => OnErrorCallback(errorCallback, error));
            
            PepePlatformFacade.Instance().MakeRequest(requestGetPlayerInbox, false);
        }

        public override void ClaimMessage(
            string messageId,
            Action<List<GIItemDropEntity>> callback,
            Action<ErrorResponse> errorCallback = null)
        {
            var request = new TClaimPlayerInboxMessageRequest
            {
                MessageId = messageId
            };
            
            // The last argument passes the raw claim response to
            // IPlayerInventory.CacheUpdateCallback in addition to the success callback.
            var requestGetPlayerInbox = new ClaimPlayerInboxMessage(
                request,
                response => OnClaimMessage(response, callback),
                error => OnErrorCallback(errorCallback, error),
                response => _parent.Get<IPlayerInventory>().CacheUpdateCallback(response));

            PepePlatformFacade.Instance().MakeRequest(requestGetPlayerInbox, false);
        }

        public override void Initialize()
        {
            // The cache is created here, so Initialize must run before any GetMessages reply
            // arrives; Dispose clears the cache and sets it to null.
            _items = new Dictionary<string, InboxItem>();
            IsFeatureAvailable = true;
            Status = EStatus.Ready;
        }

        public override void AfterInitialize()
        {

        }

        public override void Dispose()
        {
            base.Dispose();

            if (_items != null)
            {
                _items.Clear();
                _items = null;
            }
        }
        
        /// <summary>
        /// The read response carries nothing used here; only the caller is notified.
        /// </summary>
        private void OnReadMessage(Action callback)
        {
            if(callback != null)
            {
                callback();
            }
        }

        private void OnGetMessages(TGetPlayerInboxResponse response, Action<InboxContainer> callback)
        {
            var messages = ThriftToModel(response);
            CreateInboxItems(messages, callback);
        }

        /// <summary>
        /// With no callback the response is not converted at all.
        /// </summary>
        private void OnClaimMessage(TClaimPlayerInboxMessageResponse response, Action<List<GIItemDropEntity>> callback)
        {
            if (callback == null)
            {
                return;
            }

            var items = ThriftToModel(response);
            callback(items);
        }

        private void CreateInboxItems(IEnumerable<InboxMessage> messages, Action<InboxContainer> callback)
        {
            InboxContainer container;
            
            // Local object pool optimization
            using (var pooledItemsList = PooledList<InboxItem>.Get())
            {
                foreach (var message in messages)
                {
                    pooledItemsList.Add(CreateItem(message));    
                }
                
                container = new InboxContainer(_parent.Get<IGlobalTime>().ServerTime(), pooledItemsList);
            }

            // The direct callback is skipped when IsEventHandlerRegistered returns true for it,
            // while the update event below is raised in both cases.
            if(callback != null && !IsEventHandlerRegistered(callback))
            {
                callback(container);
            }

            RaiseInboxUpdateEvent(container);
        }

        /// <summary>
        /// For example, if an earlier fetch returned id A and a new one returns A and B, the cached
        /// A gets the new message and a new entry is added for B.
        /// </summary>
        private InboxItem CreateItem(InboxMessage message)
        {
            if(_items.TryGetValue(message.MessageId, out var cachedItem))
            {
                cachedItem.UpdateMessage(message);
                return cachedItem;
            }

            cachedItem = new InboxItem(message);
            _items[message.MessageId] = cachedItem;
            return cachedItem;
        }
        
        private List<GIItemDropEntity> ThriftToModel(TClaimPlayerInboxMessageResponse thrift)
        {
            var messages = new List<GIItemDropEntity>();
            
            for (var i = 0; i < thrift.ModifiedItems.Count; i++)
            {
                var inboxMessage = thrift.ModifiedItems[i];
                messages.Add(new GIItemDropEntity(inboxMessage.ItemId, inboxMessage.Amount, inboxMessage.IsSpecial));
            }
            
            return messages;
        }

        /// <summary>
        /// A null InboxMessages list yields an empty result, so the container is still built and
        /// the update event still raised, with no items.
        /// </summary>
        private List<InboxMessage> ThriftToModel(TGetPlayerInboxResponse thrift)
        {
            var messages = new List<InboxMessage>();
            
            if(thrift.InboxMessages != null)
            {
                for (var i = 0; i < thrift.InboxMessages.Count; i++)
                {
                    var inboxMessage = thrift.InboxMessages[i];
                    messages.Add(new InboxMessage(inboxMessage));
                }
            }
            
            return messages;
        }
        
        /// <summary>
        /// The caller's error callback runs first when given. The error is then always converted
        /// for the Inbox group and passed to NotifyCriticalError, whether or not the caller
        /// supplied a callback.
        /// </summary>
        private void OnErrorCallback(Action<ErrorResponse> errorCallback, ErrorResponse errorResponse)
        {
            if (errorCallback != null)
            {
                errorCallback(errorResponse);
            }

            var error = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Inbox, errorResponse);
            NotifyCriticalError(error);
        }
    }
}
