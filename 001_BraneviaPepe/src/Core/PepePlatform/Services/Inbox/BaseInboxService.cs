/*
 * Abstract base for inbox services: it declares fetching, reading and claiming messages, and owns
 * the update event that pushes inbox contents to subscribers. Subclasses raise that event through
 * RaiseInboxUpdateEvent and can check for an existing handler before subscribing.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;

namespace Branevia.Pepe.Core.PepePlatform.Services.Inbox
{
    public abstract class BaseInboxService : IClientSubService, IInboxService
    {
        public bool IsFeatureAvailable { get; protected set; }
        public event Action<InboxContainer> InboxUpdateEvent;
        
        protected BaseInboxService(ClientServices pParent) : base(pParent) { }

        public abstract override void Initialize();
        public abstract void GetMessages(Action<InboxContainer> callback, Action<ErrorResponse> errorCallback = null);
        public abstract void ReadMessage(string messageId, Action callback, Action<ErrorResponse> errorCallback = null);
        public abstract void ClaimMessage(string messageId, Action<List<GIItemDropEntity>> callback, Action<ErrorResponse> errorCallback = null);

        protected virtual void RaiseInboxUpdateEvent(InboxContainer inboxmessages)
        {
            // With no subscribers the event is null, so nothing is raised.
            if(InboxUpdateEvent != null)
                InboxUpdateEvent(inboxmessages);
        }

        /// <summary>
        /// Delegate equality matches the same method on the same target, so this finds a handler
        /// already subscribed under that pairing.
        /// </summary>
        protected bool IsEventHandlerRegistered(Delegate prospectiveHandler)
        {
            if (InboxUpdateEvent == null) 
                return false;

            foreach (var existingHandler in InboxUpdateEvent.GetInvocationList())
            {
                if (existingHandler == prospectiveHandler) 
                    return true;
            }
            return false;
        }
    }
}
