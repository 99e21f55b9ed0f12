/*
 * Pairs a forced target with a forced active skill for one tutorial turn; either may be null.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Tutorial
{
    using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Exception;

    public class CharacterTurnInfo
    {
        public PrankCharacter Target;
        public PrankActiveSkill Skill;
    }
}
