/*
 * Two empty subclasses share one avatar info field, so listeners tell attacker from defender by
 * type.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI
{
    public abstract class UpdateAvatarMessage
    {
        public UIAvatarInfo Info;
    }

    public class AttackerAvatarUpdateMessage : UpdateAvatarMessage { }
    public class DefenderAvatarUpdateMessage : UpdateAvatarMessage { }
}
