/*
 * Player type adding nothing to PlayGamesUserProfile; its internal constructor forwards name, id
 * and avatar URL.
 */
namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Represents a player.
    /// </summary>
    public class Player : PlayGamesUserProfile
    {
        internal Player(string displayName, string playerId, string avatarUrl)
            : base(displayName, playerId, avatarUrl)
        {
        }
    }
}
