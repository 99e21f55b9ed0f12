/*
 * Holds string key names for ad settings: each of banner, interstitial, rewarded and offerwall ads
 * has a toggle, a cap and an interval key, and each key is paired with an underscore-terminated
 * prefix form.
 */
namespace TelriLia
{
    public class AdVariablePrefix
    {
		public static string ADS_BANNER_TOGGLE = "ads_banner_toggle";
        /// <summary>
        /// The trailing underscore lets a caller append a placement name, e.g. "ads_banner_toggle_"
        /// + "menu" gives "ads_banner_toggle_menu", which is distinct from the plain key.
        /// </summary>
        public static string ADS_BANNER_TOGGLE_PLACEMENT = "ads_banner_toggle_";

		public static string ADS_INTERSTITIAL_TOGGLE = "ads_interstitial_toggle";
        public static string ADS_INTERSTITIAL_TOGGLE_PLACEMENT = "ads_interstitial_toggle_";

		public static string ADS_REWARDED_TOGGLE = "ads_rewarded_toggle";
        public static string ADS_REWARDED_TOGGLE_PLACEMENT = "ads_rewarded_toggle_";

		public static string ADS_OFFERWALL_TOGGLE = "ads_offerwall_toggle";
        public static string ADS_OFFERWALL_TOGGLE_PLACEMENT = "ads_offerwall_toggle_";

		/// <summary>
		/// Cap keys follow the same pattern as the toggles: a bare key, plus an underscore prefix
		/// for per-placement names.
		/// </summary>
		public static string ADS_BANNER_CAP = "ads_banner_cap";
        public static string ADS_BANNER_CAP_PLACEMENT = "ads_banner_cap_";

		public static string ADS_INTERSTITIAL_CAP = "ads_interstitial_cap";
        public static string ADS_INTERSTITIAL_CAP_PLACEMENT = "ads_interstitial_cap_";
	
        public static string ADS_REWARDED_CAP = "ads_rewarded_cap";
		public static string ADS_REWARDED_CAP_PLACEMENT = "ads_rewarded_cap_";

		public static string ADS_OFFERWALL_CAP = "ads_offerwall_cap";
		public static string ADS_OFFERWALL_CAP_PLACEMENT = "ads_offerwall_cap_";
		
		/// <summary>
		/// Interval keys complete the pattern; changing a string here changes the key that every
		/// reference to that field sees.
		/// </summary>
		public static string ADS_BANNER_INTERVAL = "ads_banner_interval";
        public static string ADS_BANNER_INTERVAL_PLACEMENT = "ads_banner_interval_";
		
		public static string ADS_INTERSTITIAL_INTERVAL = "ads_interstitial_interval";
        public static string ADS_INTERSTITIAL_INTERVAL_PLACEMENT = "ads_interstitial_interval_";
		
        public static string ADS_REWARDED_INTERVAL = "ads_rewarded_interval";
		public static string ADS_REWARDED_INTERVAL_PLACEMENT = "ads_rewarded_interval_";

		public static string ADS_OFFERWALL_INTERVAL = "ads_offerwall_interval";
        public static string ADS_OFFERWALL_INTERVAL_PLACEMENT = "ads_offerwall_interval_";
	}
}
