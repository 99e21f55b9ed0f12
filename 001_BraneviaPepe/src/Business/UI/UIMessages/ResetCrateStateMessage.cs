namespace Branevia.Pepe.Business.UI.UIMessages
{
    /// <summary>
    /// Asks the crate popup to drop the crate it shows, after an error.
    /// </summary>
    public class ResetCrateStateMessage
    {
    }
}
