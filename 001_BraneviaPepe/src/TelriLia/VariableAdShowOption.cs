using System;
using TelriLia.Settings;

namespace TelriLia
{
    /// <summary>
    /// Availability from the remote ad variables (AdVariablePrefix), for the ad type and then for
    /// the placement: toggled off is ineligible; shown as often as the cap today, or more recently
    /// than the interval in seconds, is capped. A variable that is not set does not restrict.
    /// </summary>
    public class VariableAdShowOption : AdShowOption
    {
        public const string ReasonIneligible = "placement_ineligible";
        public const string ReasonCapped = "placement_capped";

        public override Availability IsPlacementAvailable(AdType adType, Placement placement)
        {
            placement = placement ?? Placement.NonePlacement;
            var variables = AdVariableManager.Instance;
            string prefix = "ads_" + adType.ToString().ToLowerInvariant();
            foreach (string suffix in new[] { string.Empty, "_" + placement.Name })
            {
                if (!variables.GetBool(prefix + "_toggle" + suffix, true))
                {
                    return new Availability(false, ReasonIneligible);
                }
                string capKey = prefix + "_cap" + suffix;
                int cap = variables.GetInt(capKey, -1);
                if (cap >= 0 && variables.GetCount(capKey) >= cap)
                {
                    return new Availability(false, ReasonCapped);
                }
                int interval = variables.GetInt(prefix + "_interval" + suffix, 0);
                if (interval > 0 && (DateTime.UtcNow - variables.GetLastUpdate(capKey)).TotalSeconds < interval)
                {
                    return new Availability(false, ReasonCapped);
                }
            }
            return Availability.Yes;
        }
    }
}
