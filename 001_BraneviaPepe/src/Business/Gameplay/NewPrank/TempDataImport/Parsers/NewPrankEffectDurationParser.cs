/*
 * Turns duration cells into turn counts and back. "instant" maps to 0, "permanent" to -1, and any
 * other text must be an integer.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Parsers
{
    public static class NewPrankEffectDurationParser
    {
        #region Factory Constants

        private const string _instantDurationId = "instant";
        private const string _permanentDurationId = "permanent";

        #endregion Factory Constants

        public static int Parse(string durationContent)
        {
            // A null cell throws NullReferenceException here, before any check.
            string trimmedContent = durationContent.Trim();

            if (string.Equals(trimmedContent, _instantDurationId, System.StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }

            if (string.Equals(trimmedContent, _permanentDurationId, System.StringComparison.OrdinalIgnoreCase))
            {
                return -1;
            }

            int duration;

            // Negative numbers also parse, so "-3" is accepted as -3.
            if (int.TryParse(trimmedContent, out duration))
            {
                return duration;
            }

            throw new System.ArgumentException(string.Format("Invalid duration value found: \"{0}\"", durationContent), "durationContent");
        }

        /// <summary>
        /// Reverses Parse for display: 3 gives "3", 0 gives "Instant", and any negative value gives
        /// "Permanent".
        /// </summary>
        public static string ToString(int duration)
        {
            return (duration < 0 ? "Permanent" : (duration == 0 ? "Instant" : duration.ToString()));
        }
    }
}
