/*
 * Tells whether a chat message came from another player, from the local player or from the system.
 */
using Branevia.Pepe.Core.PepePlatform.Services.Chat;

namespace Branevia.Pepe.Core.PepePlatform.Model
{
    public enum ChatMessageType
    {
        OtherPlayerMessage,
        LocalPlayerMessage,
        SystemMessage,
    }
}
