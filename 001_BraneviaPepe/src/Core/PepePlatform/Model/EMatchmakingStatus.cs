namespace Branevia.Pepe.Core.PepePlatform.Model
{
    /// <summary>
    /// Defines the actual status of the matchmaking
    /// </summary>
    public enum EMatchmakingStatus
    {
        Idle,
        Search,
        Raid,
        Revenge
    }
}
