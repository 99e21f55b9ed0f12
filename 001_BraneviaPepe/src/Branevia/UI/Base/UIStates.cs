using Branevia.Pepe.Business.UI;

namespace Branevia.UI.Base
{
    /// <summary>
    /// The UI state names, under the name the queue commands use (see UIStateConstants).
    /// </summary>
    public sealed class UIStates : UIStateConstants
    {
    }
}
