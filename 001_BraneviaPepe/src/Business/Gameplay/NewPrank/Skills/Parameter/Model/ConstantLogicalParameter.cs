/*
 * Yields a fixed true or false for any character, ignoring the character passed in, and prints the
 * value as True or False.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter.Model
{
    public class ConstantLogicalParameter : ILogicalParameter
    {
        private readonly bool _value;

        public ConstantLogicalParameter(bool value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value.ToString();
        }

        public bool Evaluate(PrankCharacter targetCharacter)
        {
            return _value;
        }
    }
}
