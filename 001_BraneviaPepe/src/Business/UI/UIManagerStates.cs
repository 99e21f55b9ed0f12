namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// The UI state names, under the name the screens use (see UIStateConstants).
    /// </summary>
    public sealed class UIManagerStates : UIStateConstants
    {
    }
}
