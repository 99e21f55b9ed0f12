/*
 * A logical parameter fixed at construction, which returns the same answer for any perpetrator and
 * target.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Parameter.Model
{
    public class ConstantLogicalParameter : ILogicalParameter
    {
        private readonly bool _value;

        public ConstantLogicalParameter(bool value)
        {
            _value = value;
        }

        public bool Evaluate(PrankCharacter perpetrator, PrankCharacter target)
        {
            return _value;
        }

        public override string ToString()
        {
            // Prints "True" or "False", as bool.ToString does.
            return _value.ToString();
        }
    }
}
