namespace Branevia.Pepe.Business.UI.NewPrank
{
    /// <summary>
    /// Closes the stats tooltip, raised when the character it may show leaves the battle.
    /// </summary>
    public class ClearStatsToolTipMessage
    {
    }
}
