namespace Branevia.Pepe.Core.PepePlatform.Events
{
    /// <summary>
    /// Raised when the player's level or experience shown in the top bar has changed.
    /// </summary>
    public class UpdateLevelExperienceMessage
    {
    }
}
