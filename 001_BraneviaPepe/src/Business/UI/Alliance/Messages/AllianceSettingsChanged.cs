namespace Branevia.Pepe.Business.UI.Alliance.Messages
{
    /// <summary>
    /// Raised when the team's joining requirements have been set.
    /// </summary>
    public class AllianceSettingsChanged
    {
    }
}
