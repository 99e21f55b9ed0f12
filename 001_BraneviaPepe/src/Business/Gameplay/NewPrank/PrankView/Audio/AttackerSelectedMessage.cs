/*
 * Carries the battle character that was selected as attacker.
 */
using PrankCharacter = Branevia.Pepe.Battle.Model.PrankCharacter;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Audio
{
    public struct AttackerSelectedMessage
    {
        public PrankCharacter Character;
    }
}
