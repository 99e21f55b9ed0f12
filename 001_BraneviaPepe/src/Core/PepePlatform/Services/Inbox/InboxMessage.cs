/*
 * Client model of one inbox message, filled from the transport TInboxMessage in the constructor.
 * Text keys, deep link, priority and times are copied as they are, the asset map goes through
 * GameItemUtilities.CreateAssetMap, prizes become GIItemDropEntity objects and the transport
 * status is mapped to EInboxMessageStatus.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Utils;

namespace Branevia.Pepe.Core.PepePlatform.Services.Inbox
{
    public class InboxMessage
    {
        public string MessageId { get; private set; }
        public string MessageTitleText { get; set; }
        public string MessageBodyText { get; set; }
        public string DeepLinkPath { get; set; }
        public Dictionary<EAssetType, string> AssetMap { get; set; }
        public List<GIItemDropEntity> ClaimablePrizes { get; private set; }
        public InboxMessageLeaderboardsData LeaderboardsData { get; private set; }
        public int Priority { get; set; }
        public long ExpirationTime { get; private set; }
        public long ArrivalTime { get; private set; }
        /// <summary>
        /// Left as a writable field; InboxItem.MessageStatus reads and writes it directly.
        /// </summary>
        public EInboxMessageStatus MessageStatus;

        public InboxMessage(global::Pepe.Client.Services.Transport.Inbox.TInboxMessage message)
        {
            MessageId = message.Id;
            AssetMap = GameItemUtilities.CreateAssetMap(message.AssetsMap);
            MessageBodyText = message.BodyLocKey;
            MessageTitleText = message.TitleLocKey;
            DeepLinkPath = message.DeepLink;
            Priority = message.Priority;

            // LeaderboardsData stays null unless both CustomData and its leaderboard part are
            // present, and InboxItem uses that null to choose between plain and formatted text.
            if (message.CustomData != null && message.CustomData.LeaderboardsData != null)
            {
                var leaderboardsDataThrift = message.CustomData.LeaderboardsData;
                LeaderboardsData = new InboxMessageLeaderboardsData(leaderboardsDataThrift);
            }

            // Always set, and empty when the transport message has no prizes, so readers need no
            // null check.
            ClaimablePrizes = new List<GIItemDropEntity>();
            if (message.ClaimablePrizes != null)
            {
                for (var i = 0; i < message.ClaimablePrizes.Count; i++)
                {
                    var thriftItemDrop = message.ClaimablePrizes[i];
                    
                    var prize = new GIItemDropEntity(thriftItemDrop.ItemId, thriftItemDrop.Amount, thriftItemDrop.IsSpecial);
                    ClaimablePrizes.Add(prize);
                }
            }

            ExpirationTime = message.ExpireDate;
            ArrivalTime = message.ReceiveDate;
            
            MessageStatus = GetMessageStatus(message.Status);
        }
        
        /// <summary>
        /// Maps the four known transport statuses one to one. Any other value throws
        /// ArgumentOutOfRangeException, which makes the whole constructor fail.
        /// </summary>
        private EInboxMessageStatus GetMessageStatus(global::Pepe.Client.Services.Transport.Inbox.TEInboxMessageStatus status)
        {
            switch (status)
            {
                case global::Pepe.Client.Services.Transport.Inbox.TEInboxMessageStatus.READ:
                    return EInboxMessageStatus.Read;
                case global::Pepe.Client.Services.Transport.Inbox.TEInboxMessageStatus.UNREAD:
                    return EInboxMessageStatus.Unread;
                case global::Pepe.Client.Services.Transport.Inbox.TEInboxMessageStatus.CLAIMED:
                    return EInboxMessageStatus.Claimed;
                case global::Pepe.Client.Services.Transport.Inbox.TEInboxMessageStatus.EXPIRED:
                    return EInboxMessageStatus.Expired;
            }

            throw new ArgumentOutOfRangeException(nameof(status), status, null);
        }
    }
}
