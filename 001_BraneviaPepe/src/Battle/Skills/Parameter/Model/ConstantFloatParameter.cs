/*
 * A value parameter that returns the same number whatever perpetrator and target it is evaluated
 * with.
 */
using System;
using System.Globalization;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Parameter.Model
{
    public class ConstantFloatParameter : IValueParameter
    {
        private readonly Single _value;

        public ConstantFloatParameter(Single value)
        {
            _value = value;
        }

        public Single Evaluate(PrankCharacter perpetrator, PrankCharacter target)
        {
            return _value;
        }

        public override string ToString()
        {
            // Formats with the invariant culture, so the decimal separator is always a point, e.g.
            // 0.5 rather than 0,5.
            return _value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
