using System.Globalization;

namespace Branevia.Pepe.Battle.Common
{
    public partial struct CustomFloat
    {
        /// <summary>
        /// Reads the form ToParseableString writes, "cf(value,exponent)", or a plain decimal
        /// number such as "120" or "-0.25", which is kept exactly.
        /// </summary>
        public static bool TryParse(string s, out CustomFloat f)
        {
            f = default(CustomFloat);
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }

            string trimmed = s.Trim();
            if (trimmed.StartsWith("cf(") && trimmed.EndsWith(")"))
            {
                string[] parts = trimmed.Substring(3, trimmed.Length - 4).Split(',');
                if (parts.Length != 2
                    || !long.TryParse(parts[0].Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long value)
                    || !int.TryParse(parts[1].Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int exponent))
                {
                    return false;
                }

                f = new CustomFloat(value, exponent);
                return true;
            }

            if (!decimal.TryParse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal number))
            {
                return false;
            }

            // The decimal keeps the written digits: its scale is the number of decimals.
            int scale = (decimal.GetBits(number)[3] >> 16) & 0xFF;
            decimal mantissa = number;
            for (int i = 0; i < scale; i++)
            {
                mantissa *= 10;
            }

            if (mantissa > long.MaxValue || mantissa < long.MinValue)
            {
                return false;
            }

            f = new CustomFloat((long) mantissa, -scale);
            return true;
        }

        /// <summary>
        /// Brings both values to the smaller of the two exponents, so their values can be added or
        /// compared directly, e.g. (1,0) and (25,-1) become (10,-1) and (25,-1).
        /// </summary>
        private static void MatchPrecision(ref CustomFloat a, ref CustomFloat b)
        {
            if (a._exponent > b._exponent)
            {
                a = new CustomFloat(a._value * GetExponentPower(a._exponent - b._exponent), b._exponent);
            }
            else if (b._exponent > a._exponent)
            {
                b = new CustomFloat(b._value * GetExponentPower(b._exponent - a._exponent), a._exponent);
            }
        }

        /// <summary>
        /// Drops trailing zeroes of the value into the exponent, e.g. (1500,-3) becomes (15,-1); zero
        /// becomes (0,0).
        /// </summary>
        private static void FixZeroesInValue(ref CustomFloat f)
        {
            long value = f._value;
            int exponent = f._exponent;

            if (value == 0)
            {
                f = new CustomFloat(0L, 0);
                return;
            }

            while (value % 10 == 0 && exponent < _maxExponent)
            {
                value /= 10;
                exponent++;
            }

            f = new CustomFloat(value, exponent);
        }
    }
}
