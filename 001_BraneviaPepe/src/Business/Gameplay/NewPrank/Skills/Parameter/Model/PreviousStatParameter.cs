/*
 * Evaluates the same stat and tag conditions as the base parameters, but against the character's
 * PreviousData instead of its live state. This lets a condition test the stored earlier state of
 * the character.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter.Model
{
    public class PreviousStatParameter : StatParameter
    {
        public PreviousStatParameter(ECharacterStat stat, bool isPercent = false) : base(stat, isPercent)
        {
        
        }

        public override float Evaluate(PrankCharacter targetCharacter)
        {
            return base.Evaluate(targetCharacter.PreviousData);
        }
    }

    public class PreviousTagParameter : TagParameter
    {
        public PreviousTagParameter(string tag, bool shouldHaveTag) : base(tag, shouldHaveTag)
        {

        }

        public override bool Evaluate(PrankCharacter targetCharacter)
        {
            return base.Evaluate(targetCharacter.PreviousData);
        }
    }
}
