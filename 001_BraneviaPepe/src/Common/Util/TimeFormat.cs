using System;
using Branevia.Pepe.Common.Localization;

namespace Branevia.Pepe.Common.Util
{
    /// <summary>
    /// Durations as short timer text: the two largest units that apply ("2d 5h", "3h 20m",
    /// "4m 05s", "45s"); anything below one second shows as "0s".
    /// </summary>
    public static class TimeFormat
    {
        private const int Minute = 60;
        private const int Hour = 60 * Minute;
        private const int Day = 24 * Hour;

        public static string FormatTime(double seconds, BaseLocalizationService localization = null)
        {
            long total = seconds > 0 ? (long)seconds : 0;
            long days = total / Day;
            long hours = total % Day / Hour;
            long minutes = total % Hour / Minute;
            long secs = total % Minute;

            if (days > 0)
            {
                return string.Format("{0}d {1}h", days, hours);
            }

            if (hours > 0)
            {
                return string.Format("{0}h {1:00}m", hours, minutes);
            }

            if (minutes > 0)
            {
                return string.Format("{0}m {1:00}s", minutes, secs);
            }

            return string.Format("{0}s", secs);
        }

        /// <summary>
        /// The cap's localized text once the duration reaches the cap, the duration otherwise.
        /// </summary>
        public static string FormatTimeWithCap(double seconds, BaseLocalizationService localization, double capSeconds, string capLocalizationKey)
        {
            if (seconds >= capSeconds)
            {
                return localization != null ? localization.Localize(capLocalizationKey) : capLocalizationKey;
            }

            return FormatTime(seconds, localization);
        }

        /// <summary>
        /// How many seconds pass before the text of a duration of this many seconds changes: a
        /// day-and-hours text changes every hour, an hours-and-minutes one every minute, the rest
        /// every second.
        /// </summary>
        public static int GetRelevantTimeToUpdate(int seconds)
        {
            if (seconds >= Day)
            {
                return Hour;
            }

            if (seconds >= Hour)
            {
                return Minute;
            }

            return 1;
        }
    }
}
