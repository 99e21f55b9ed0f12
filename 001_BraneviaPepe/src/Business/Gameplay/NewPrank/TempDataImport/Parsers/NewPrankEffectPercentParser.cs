/*
 * Parses number cells, such as power, chance and charge cost, as floats, with a caller-chosen
 * default for "none".
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Parsers
{
    public static class NewPrankEffectPercentParser
    {
        public static float Parse(string percentContent, float defaultValue)
        {
            float result;

            // Uses the invariant culture's number format, and values are taken as they stand, so
            // "50" stays 50.
            if (float.TryParse(percentContent, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out result))
            {
                return result;
            }

            // Checked only after number parsing fails; "none" in any case gives the default, while
            // an empty or null cell throws. With AllowThousands, "1,000" parses as 1000.
            if (!string.IsNullOrEmpty(percentContent) && string.Equals(percentContent, "none", System.StringComparison.OrdinalIgnoreCase))
            {
                return defaultValue;
            }

            throw new System.ArgumentException(string.Format("Invalid percent string: \"{0}\"", percentContent), "percentContent");
        }
    }
}
