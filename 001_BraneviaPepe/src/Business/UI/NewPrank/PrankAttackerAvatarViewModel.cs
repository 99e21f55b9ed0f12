/*
 * Shows the attacker's avatar from attacker avatar update messages.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;

namespace Branevia.Pepe.Business.UI.NewPrank
{
    public class PrankAttackerAvatarViewModel: PrankAvatarViewModel<AttackerAvatarUpdateMessage>
    {
    }
}
