/*
 * Decimal fixed-point number stored as a long mantissa _value and a base-ten _exponent, worth
 * _value × 10^_exponent. The main constructor clamps the exponent to the range -6 to 10 and moves
 * the excess into the mantissa by multiplying or dividing by powers of ten. Float and double
 * inputs are scaled by 10^6 and truncated, so they keep six decimal places. Addition, subtraction
 * and comparison first pass both operands through MatchPrecision and then work on the mantissas.
 * Multiplication combines mantissas and exponents directly, and division scales the numerator
 * before an integer divide. Text output and hashing go through a float conversion.
 */
using System;

namespace Branevia.Pepe.Battle.Common
{
    public partial struct CustomFloat : IFormattable
    {
        /// <summary>
        /// Floats are scaled by 10^6 and truncated toward zero by the long cast, e.g. 1.5f becomes
        /// (1500000, -6).
        /// </summary>
        private const int _defaultFloatPrecision = 6;
        private const int _divisionPrecision     = 8;

        /// <summary>
        /// Bounds on the stored exponent; values outside them change the mantissa instead, which
        /// can lose digits or overflow.
        /// </summary>
        private const int _maxExponent = 10;
        private const int _minExponent = -6;

        private readonly long _value;
        private readonly int _exponent;
        
        //--------------------------------------------------------------------------------------------------------------
        // Constructor:
        //--------------------------------------------------------------------------------------------------------------
        public CustomFloat(float value)  : this((long) (value * GetExponentPower(_defaultFloatPrecision)), -_defaultFloatPrecision) {}
        public CustomFloat(double value) : this((long) (value * GetExponentPower(_defaultFloatPrecision)), -_defaultFloatPrecision) {}
        public CustomFloat(int value)    : this(value, 0) {}
        public CustomFloat(long value)   : this(value, 0) {}
        public CustomFloat(int value, int exponent)  : this((long) value, exponent) {}

        /// <summary>
        /// Worked cases: (3, 12) clamps to exponent 10 with remainder 2, so it is stored as (300,
        /// 10). (5, -8) clamps to -6 with remainder -2, so it is stored as (5 / 100, -6) = (0, -6),
        /// which loses the value.
        /// </summary>
        public CustomFloat(long value, int exponent)
        {
            // The exponent is clamped between MinExponent and MaxExponent.
            // The part of the exponent beyond those limits is applied to the value
            // (multiplying or dividing it by the matching power of ten).

            var limitedExponent = BattleMath.Clamp(exponent, _minExponent, _maxExponent);
            var remainderExponent = exponent - limitedExponent;

            _exponent = limitedExponent;

            if (remainderExponent == 0)
            {
                _value = value;
            }
            else if (remainderExponent < 0)
            {
                // GetExponentPower drops the sign, so this divides by 10^|remainder| and truncates
                // toward zero.
                _value = value / GetExponentPower(remainderExponent);
            }
            else
            {
                _value = value * GetExponentPower(remainderExponent);
            }
        }

        //--------------------------------------------------------------------------------------------------------------
        // Properties:
        //--------------------------------------------------------------------------------------------------------------
        public int Sign => BattleMath.Sign(_value);

        //--------------------------------------------------------------------------------------------------------------
        // Conversion Functions:
        //--------------------------------------------------------------------------------------------------------------
        public int ToInt()
        {
            // Multiplies for a positive exponent and otherwise divides, truncating toward zero;
            // e.g. (2500000, -6) gives 2, and exponent 0 divides by 1.
            var exp = GetExponentPower(_exponent);
            return (int) (_exponent > 0 ? _value * exp : _value / exp);
        }

        public float ToFloat()
        {
            var exp = GetExponentPower(_exponent);
            // Same branches as ToInt, but in floating point, so fractional digits survive within
            // float precision.
            return _exponent > 0 ? (float) _value * exp : (float) _value / exp;
        }

        public string ToParseableString()
        {
            // Writes "cf(mantissa,exponent)" using the value returned by FixZeroesInValue, not the
            // raw fields.
            var fixedValue = FixZeroesInValue(this);
            return "cf(" + fixedValue._value + "," + fixedValue._exponent + ")";
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Formatting goes through float, so the output cannot hold more digits than a float
            // does.
            return FixZeroesInValue(this).ToFloat().ToString(format, formatProvider);
        }

        public override string ToString()
        {
            // The digit count comes from this value's own exponent, e.g. exponent -6 gives format
            // "F6" with six decimals, and exponent 0 gives "F0".
            return FixZeroesInValue(this).ToFloat().ToString("F" + BattleMath.Abs(_exponent));
        }

        public override bool Equals(object obj)
        {
            if (!(obj is CustomFloat))
            {
                return false;
            }

            var f = (CustomFloat) obj;
            // Defers to ==, so equality follows that operator's rules rather than comparing the
            // raw fields.
            return this == f;
        }

        public override int GetHashCode()
        {
            // Hashes the float conversion, so (1, 0) and (1000000, -6) both hash as 1f.
            return ToFloat().GetHashCode();
        }

        public static CustomFloat Parse(string s)
        {
            // An empty string also raises ArgumentNullException; text that TryParse rejects raises
            // FormatException.
            if (string.IsNullOrEmpty(s))
            {
                throw new ArgumentNullException(nameof(s));
            }

            if (!TryParse(s, out var f))
            {
                throw new FormatException("String '" + s + "' does not represent a CustomFloat value.");
            }

            return f;
        }

        //--------------------------------------------------------------------------------------------------------------
        // Operator Overloads:
        //--------------------------------------------------------------------------------------------------------------
        public static explicit operator CustomFloat(int i)    { return new CustomFloat(i, 0); }
        public static explicit operator CustomFloat(float f)  { return new CustomFloat(f); }

        public static explicit operator int(CustomFloat fpFloat)   { return fpFloat.ToInt(); }
        public static explicit operator float(CustomFloat fpFloat) { return fpFloat.ToFloat(); }

        //--------------------------------------------------------------------------------------------------------------
        // Utility Functions:
        //--------------------------------------------------------------------------------------------------------------
        private static CustomFloat FixZeroesInValue(CustomFloat fpFloat)
        {
            // Builds a copy through the constructor and normalises only the copy, so the argument
            // stays as it was.
            var f = new CustomFloat(fpFloat._value, fpFloat._exponent);
            FixZeroesInValue(ref f);
            return f;
        }

        /// <summary>
        /// Uses int multiplication / division
        /// Do not use for very high or low numbers
        /// </summary>
        private static long GetExponentPower(int exponent)
        {
            // The sign is dropped, so callers choose between multiplying and dividing; e.g. 3 and
            // -3 both give 1000, and 0 gives 1.
            exponent = BattleMath.Abs(exponent);

            long power = 1;

            for (var i = 0; i < exponent; ++i)
            {
                power *= 10;
            }

            return power;
        }

        //--------------------------------------------------------------------------------------------------------------
        // Operator Overloads:
        //--------------------------------------------------------------------------------------------------------------
        public static CustomFloat operator +(int value, CustomFloat fpFloat) { return new CustomFloat(value, 0) + fpFloat; }
        public static CustomFloat operator +(CustomFloat fpFloat, int value) { return fpFloat + new CustomFloat(value, 0); }

        public static CustomFloat operator +(CustomFloat a, CustomFloat b)
        {
            // The sum takes a's exponent, which relies on a and b sharing one exponent once
            // MatchPrecision returns.
            MatchPrecision(ref a, ref b);

            return new CustomFloat(a._value + b._value, a._exponent);
        }

        public static CustomFloat operator -(int value, CustomFloat fpFloat) { return new CustomFloat(value, 0) - fpFloat; }
        public static CustomFloat operator -(CustomFloat fpFloat, int value) { return fpFloat - new CustomFloat(value, 0); }

        /// <summary>
        /// Negation flips only the mantissa sign and keeps the exponent.
        /// </summary>
        public static CustomFloat operator -(CustomFloat a) { return new CustomFloat(-a._value, a._exponent); }
        public static CustomFloat operator -(CustomFloat a, CustomFloat b)
        {
            MatchPrecision(ref a, ref b);

            return new CustomFloat(a._value - b._value, a._exponent);
        }

        /// <summary>
        /// Scaling by an int multiplies only the mantissa; a large product can overflow the long.
        /// </summary>
        public static CustomFloat operator *(CustomFloat fpFloat, int value) { return new CustomFloat(fpFloat._value * value, fpFloat._exponent); }
        public static CustomFloat operator *(int value, CustomFloat fpFloat) { return new CustomFloat(value * fpFloat._value, fpFloat._exponent); }

        public static CustomFloat operator *(CustomFloat a, CustomFloat b)
        {
            // Mantissas multiply and exponents add, e.g. (15, -1) × (2, 0) = (30, -1) = 3.0. An
            // exponent sum outside the bounds is folded back by the constructor.
            return new CustomFloat(a._value * b._value, a._exponent + b._exponent);
        }

        public static CustomFloat operator /(int numerator, CustomFloat denominator) { return new CustomFloat(numerator, 0) / denominator; }
        public static CustomFloat operator /(CustomFloat numerator, int denominator) { return numerator / new CustomFloat(denominator, 0); }

        /// <summary>
        /// x / y where
        /// x = numerator
        /// y = denominator
        /// Result may lose precision
        /// </summary>
        public static CustomFloat operator /(CustomFloat numerator, CustomFloat denominator)
        {
            // The denominator is normalised before its digits are counted.
            denominator = FixZeroesInValue(denominator);
            var dValue = denominator._value;
            var dExponent = denominator._exponent;

            // Counts the decimal digits of each mantissa, e.g. 12345 has 5 digits and 0 has none.
            var nValueBase10 = 0;
            var nValue = numerator._value;
            while (nValue != 0)
            {
                nValue /= 10;
                ++nValueBase10;
            }

            var dValueBase10 = 0;
            var dValue_ = dValue;
            while (dValue_ != 0)
            {
                dValue_ /= 10;
                ++dValueBase10;
            }

            var nValue_ = numerator._value;
            var precision = 0;

            // The numerator is scaled to give about 8 significant digits more than the
            // denominator, keeping it within 18 digits so it fits in a long; e.g. 1 divided by 3
            // scales 1 by 10^8 to give (33333333, -8), then the constructor clamps it to (333333, -6).
            var divPrecision = Math.Min(Math.Min(dValueBase10 + _divisionPrecision, dValueBase10 + _divisionPrecision - nValueBase10), 18 - nValueBase10);
            // When divPrecision is zero or negative, the numerator is not scaled and precision
            // stays 0.
            if (divPrecision > 0)
            {
                nValue_ *= GetExponentPower(divPrecision);
                precision = divPrecision;
            }

            // Integer division truncates, and a zero denominator mantissa makes it throw
            // DivideByZeroException. For example, 10 / 4 with digit counts 2 and 1 gives
            // divPrecision = min(9, 7, 16) = 7, then 100000000 / 4 = 25000000 with exponent -7.
            // The constructor then stores this as (2500000, -6) = 2.5.
            var value = nValue_ / dValue;
            // Subtracting the scaling precision undoes the 10^divPrecision factor applied to the
            // numerator.
            var exponent = numerator._exponent - dExponent - precision;
            
            return new CustomFloat(value, exponent);
        }

        /// <summary>
        /// Each comparison operator aligns its operand copies with MatchPrecision and then compares
        /// mantissas; the caller's values are untouched because structs are passed by value.
        /// </summary>
        public static bool operator <(CustomFloat a, CustomFloat b)
        {
            MatchPrecision(ref a, ref b);
            return a._value < b._value;
        }

        public static bool operator >(CustomFloat a, CustomFloat b)
        {
            MatchPrecision(ref a, ref b);
            return a._value > b._value;
        }

        public static bool operator <=(CustomFloat a, CustomFloat b)
        {
            MatchPrecision(ref a, ref b);
            return a._value <= b._value;
        }

        public static bool operator >=(CustomFloat a, CustomFloat b)
        {
            MatchPrecision(ref a, ref b);
            return a._value >= b._value;
        }

        public static bool operator ==(CustomFloat a, CustomFloat b)
        {
            MatchPrecision(ref a, ref b);
            return a._value == b._value;
        }

        public static bool operator !=(CustomFloat a, CustomFloat b)
        {
            MatchPrecision(ref a, ref b);
            return a._value != b._value;
        }
    }
}
