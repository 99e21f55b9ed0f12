namespace Branevia.Pepe.Business.UI.COPPA
{
    /// <summary>
    /// Raised when the age selection screen has closed.
    /// </summary>
    public class AgeSelectionHiddenMessage
    {
    }
}
