/*
 * Inbox access where messages are fetched, marked read or claimed asynchronously, each call
 * reporting through either a success callback or an ErrorResponse callback.
 */
using System.Collections.Generic;
using System;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Common.Model.Response;

namespace Branevia.Pepe.Core.PepePlatform.Services.Inbox
{
    public interface IInboxService
    {
        bool IsFeatureAvailable { get; }
		event Action<InboxContainer> InboxUpdateEvent;
		void GetMessages(Action<InboxContainer> callback, Action<ErrorResponse> errorCallback);
        void ReadMessage(string messageId, Action callback, Action<ErrorResponse> errorCallback);
        /// <summary>
        /// A successful claim yields the dropped items as GIItemDropEntity entries.
        /// </summary>
        void ClaimMessage(string messageId, Action<List<GIItemDropEntity>> callback, Action<ErrorResponse> errorCallback);
    }
}
