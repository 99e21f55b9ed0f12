// Stand-in for the game's server: the player's inbox (the messages, read, claimed).
using System.Collections.Generic;
using Pepe.Client.Services.Service.Inbox;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Inbox;
using Pepe.Client.Services.Transport.Inbox.Claim;

namespace GameServer
{
    /// <summary>
    /// The inbox of each player: a new player's messages come from <c>data/inbox.json</c>, arriving when the player
    /// first looks. Reading marks a message read; claiming gives its prizes once and marks it claimed (a message
    /// claimed already, or with nothing to claim, is the client's inbox race error).
    /// </summary>
    public static class Inbox
    {
        public static void Register(Server server)
        {
            server.Handle<GetPlayerInbox>(call => new TGetPlayerInboxResponse { InboxMessages = Messages(call) });
            server.Handle<ReadPlayerInboxMessage>(call =>
            {
                TInboxMessage message = Message(call, call.Get<TReadPlayerInboxMessageRequest>().MessageId);
                if (message.Status == TEInboxMessageStatus.UNREAD) message.Status = TEInboxMessageStatus.READ;
                return null;
            });
            server.Handle<ClaimPlayerInboxMessage>(call =>
            {
                TInboxMessage message = Message(call, call.Get<TClaimPlayerInboxMessageRequest>().MessageId);
                if (message.Status == TEInboxMessageStatus.CLAIMED || message.Status == TEInboxMessageStatus.EXPIRED || message.ClaimablePrizes.Count == 0)
                {
                    throw new ServiceError(TECustomErrorType.INBOX_ITEM_RACE_EXCEPTION, "message " + message.Id + " has nothing to claim");
                }

                foreach (TItemDrop prize in message.ClaimablePrizes) Models.Give(call, prize.ItemId, prize.Amount);
                message.Status = TEInboxMessageStatus.CLAIMED;
                return new TClaimPlayerInboxMessageResponse { ModifiedItems = message.ClaimablePrizes };
            });
        }

        private static List<TInboxMessage> Messages(Call call)
        {
            if (call.Player.Inbox == null)
            {
                call.Player.Inbox = call.Server.Content.Read<List<TInboxMessage>>("inbox.json");
                call.Player.Inbox.ForEach(m => m.ReceiveDate = call.Server.State.Now());
            }

            return call.Player.Inbox;
        }

        private static TInboxMessage Message(Call call, string id)
        {
            TInboxMessage message = Messages(call).Find(m => m.Id == id);
            if (message == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no inbox message " + id);
            return message;
        }
    }
}
