/*
 * Declares a player-progression debug row adding nothing to DebugGenericGameItemView.
 */
namespace Branevia.Pepe.Assets.source.Business.UI
{
    using Branevia.Pepe.Business.UI;

    public class DebugGIPlayerProgressionViewModel : DebugGenericGameItemView
    {
    }
}
