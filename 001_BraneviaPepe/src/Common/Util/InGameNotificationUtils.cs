/*
 * Turns counts into badge text: null means no badge, and otherwise the result is a single-element
 * array.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;

namespace Branevia.Pepe.Common.Util
{
    public static class InGameNotificationUtils
    {
        public static string[] Format(this int val, int maxVal = 3)
        {
            // Counts above maxVal are capped, so 5 with the default 3 gives "3+" and 2 gives "2".
            // Only zero yields null; negative values are printed as they are.
            return val == 0 ? null : new[] { val > maxVal ? $"{maxVal}+" : val.ToString() };
        }

        public static string[] Format(this PlayerItem playerItem, int maxVal = 3)
        {
            return playerItem == null || playerItem.Quantity <= 0 ? null : new[] { playerItem.Quantity > maxVal ? $"{maxVal}+" : playerItem.Quantity.ToString() };
        }

        public static string[] Format(this int val, string messageOnNotEmpty)
        {
            return val == 0 ? null : new[] { messageOnNotEmpty };
        }

        public static string[] FormatSingle(this int val)
        {
            return Format(val, "!");
        }

        public static string[] FormatClaimable(this int value)
        {
            // Only a positive value gives the "v" mark.
            return value > 0 ? new[] { "v" } : null;
        }
    }
}
