/*
 * Parses a percent cell into a float, falling back to the caller's default for null, empty text or
 * "none".
 */
using System;

namespace Branevia.Pepe.Battle.DataImport.Parsers
{
	public static class NewPrankEffectPercentParser
	{
		public static float Parse(string percentContent, float defaultValue)
		{
			// The number is returned as written, so "25" gives 25, not 0.25. Null fails TryParse
			// and reaches the default check below.
			if (float.TryParse(percentContent, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out var value))
			{
				return value;
			}

            if (string.IsNullOrEmpty(percentContent) || string.Equals(percentContent, "none", StringComparison.OrdinalIgnoreCase))
            {
                return defaultValue;
            }

			throw new ArgumentException(string.Format("Invalid percent string: \"{0}\"", percentContent), "percentContent");
		}
	}
}
