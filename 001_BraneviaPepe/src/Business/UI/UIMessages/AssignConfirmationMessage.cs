namespace Branevia.Pepe.Business.UI.UIMessages
{
    /// <summary>
    /// The player confirmed going on with fewer characters than the team can hold.
    /// </summary>
    public class AssignConfirmationMessage
    {
    }
}
