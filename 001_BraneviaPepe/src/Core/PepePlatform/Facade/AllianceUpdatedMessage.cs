namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    /// <summary>
    /// Raised when the player's team, or what the player knows of it, has changed.
    /// </summary>
    public class AllianceUpdatedMessage
    {
    }
}
