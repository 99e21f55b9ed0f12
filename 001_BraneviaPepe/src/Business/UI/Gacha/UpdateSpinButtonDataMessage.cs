namespace Branevia.Pepe.Business.UI.Gacha
{
    /// <summary>
    /// Asks the spin buttons to read the gacha's cost and state again.
    /// </summary>
    public class UpdateSpinButtonDataMessage
    {
    }
}
