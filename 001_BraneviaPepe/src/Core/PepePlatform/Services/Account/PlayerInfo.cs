/*
 * Player profile built from a transport social profile, copying its name and its level into
 * Rating; TitleId is left unset.
 */
using Pepe.Client.Services.Transport.Account.Social.V1;
namespace Branevia.Pepe.Core.PepePlatform.Services.Account
{
    public class PlayerInfo
    {
        public PlayerInfo(TSocialProfile playerInfo)
        {
            Name = playerInfo.PlayerName;
            Rating = playerInfo.PlayerLevel;
        }

        public string Name { get; internal set; }
        public int Rating { get; private set; }

        public string TitleId { get; internal set; }
    }
}
