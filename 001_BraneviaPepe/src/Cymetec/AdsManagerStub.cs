/*
 * Implements the ads interface for platforms with no ads SDK. Every void method only writes a
 * debug log line naming the call, and no state is kept, so calls work in any order and need no
 * Init first. The two query methods return fixed values instead.
 */
using System.Collections.Generic;
using Branevia.Util;

namespace Cymetec
{
	public class AdsManagerStub : IAdsManager
	{
		public AdsManagerStub()
		{
			// nothing yet
		}

		/// <summary>
		/// Nothing is loaded here, so the other methods behave the same before and after this call.
		/// </summary>
		public void Init()
		{
			DebugLog.Message("Ads: Ignoring Ads Init on unsupported platform");
		}

		public void SetBannerLayout(int x, int y, int width, int height)
		{
			DebugLog.Message("Ads: Ignoring InitializeBanner on unsupported platform");
		}

		public void ShowBanner()
		{
			DebugLog.Message("Ads: Ignoring ShowBanner on unsupported platform");
		}

		public void HideBanner()
		{
			DebugLog.Message("Ads: Ignoring HideBanner on unsupported platform");
		}

		public void LoadInterstitial()
		{
			DebugLog.Message("Ads: Ignoring LoadInterstitial on unsupported platform");
		}

		public void ShowInterstitial()
		{
			DebugLog.Message("Ads: Ignoring ShowInterstitial on unsupported platform");
		}

		public void LoadIncentivized(string zoneId)
		{
			DebugLog.Message("Ads: Ignoring LoadIncentivized on unsupported platform");
		}

		public void ShowIncentivized(string zoneId)
		{
			DebugLog.Message("Ads: Ignoring ShowIncentivized on unsupported platform");
		}

		public void LoadOfferWall()
		{
			DebugLog.Message("Ads: Ignoring LoadOfferWall on unsupported platform");
		}

		public void ShowOfferWall()
		{
			DebugLog.Message("Ads: Ignoring ShowOfferWall on unsupported platform");
		}

		public void LoadContextual(string context)
		{
			DebugLog.Message("Ads: Ignoring LoadContextual on unsupported platform");
		}

		public void ShowContextual(string context)
		{
			DebugLog.Message("Ads: Ignoring ShowContextual on unsupported platform");
		}

		public void SetUserId(string userId)
		{
			DebugLog.Message("Ads: Ignoring SetUserId on unsupported platform");
		}

		public void SetBirthday(string networkName, int year, int month, int day)
		{
			DebugLog.Message("Ads: Ignoring SetBirthday on unsupported platform");
		}

		public void SetAge(string networkName, int age)
		{
			DebugLog.Message("Ads: Ignoring SetAge on unsupported platform");
		}

		public void SetGender(string networkName, string gender)
		{
			DebugLog.Message("Ads: Ignoring SetGender on unsupported platform");
		}

		public void SetLocationTracking(string networkName, bool trackingEnabled)
		{
			DebugLog.Message("Ads: Ignoring SetLocationTracking on unsupported platform");
		}

		/// <summary>
		/// The message is neither split nor checked, so malformed or empty input gives no warning
		/// here, only this log line.
		/// </summary>
		public void TrackAd(string msg)
		{
			DebugLog.Message("Ads: Ignoring TrackAd on unsupported platform");
		}

		public void TrackAdController(string msg)
		{
			DebugLog.Message("Ads: Ignoring TrackAdController on unsupported platform");
		}

		public void TrackIap(string item, int priceUSCents, string currency)
		{
			DebugLog.Message("Ads: Ignoring TrackIap on unsupported platform");
		}

		public void SetInterstitialKeywords(Dictionary<string, string> keywords)
		{
			// Joining the dictionary into the string logs its type name rather than its entries; a
			// null dictionary just adds nothing, so this never throws.
			DebugLog.Message("Ads: Ignoring SetInterstitialKeywords on unsupported platform (" + keywords + ")");
		}

		/// <summary>
		/// Always false and not logged, so callers see incentivized ads as never ready for any zone
		/// and never try to show one.
		/// </summary>
		public bool IsIncentivizedAvailable(string zoneId)
		{
			return false;
		}

		public string GetAdsSDKVersion()
		{
			DebugLog.Message("Ads: Ignoring GetAdsSDKVersion on unsupported platform");
			// A fixed non-null text, so callers can show or log the version without a null check.
			return "Not Available";
		}
	}
}
