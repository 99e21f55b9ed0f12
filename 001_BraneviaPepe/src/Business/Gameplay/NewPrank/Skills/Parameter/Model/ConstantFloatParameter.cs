/*
 * Yields a fixed number for any character, ignoring the character passed in.
 */
using System.Globalization;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter.Model
{
    public class ConstantFloatParameter : IValueParameter
    {
        private readonly float _value;

        public ConstantFloatParameter(float value)
        {
            _value = value;
        }

        public float Evaluate(PrankCharacter targetCharacter)
        {
            return _value;
        }

        /// <summary>
        /// Invariant culture keeps the text as "1.5" rather than a locale form such as "1,5".
        /// </summary>
        public override string ToString()
        {
            return _value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
