/*
 * Shows the defender's avatar from defender avatar update messages.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;

namespace Branevia.Pepe.Business.UI.NewPrank
{
    public class PrankDefenderAvatarViewModel: PrankAvatarViewModel<DefenderAvatarUpdateMessage>
    {
    }
}
