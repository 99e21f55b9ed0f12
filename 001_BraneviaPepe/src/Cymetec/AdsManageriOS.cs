using System.Collections.Generic;
using UnityEngine;

namespace Cymetec
{
	/// <summary>
	/// Every member is empty here, and unlike the fallback nothing is logged, so calls on iOS leave
	/// no trace.
	/// </summary>
	public class AdsManageriOS : IAdsManager
	{
		// Constructor
		public AdsManageriOS(GameObject host)
		{
			// nothing yet
		}

		public void Init()
		{
			// nothing yet
		}

		public void SetBannerLayout(int x, int y, int width, int height)
		{
			// nothing yet
		}

		public void ShowBanner()
		{
			// nothing yet
		}

		public void HideBanner()
		{
			// nothing yet
		}

		public void LoadInterstitial()
		{
			// nothing yet
		}

		public void ShowInterstitial()
		{
			// nothing yet
		}

		public void LoadIncentivized(string zoneId)
		{
			// nothing yet
		}

		public void ShowIncentivized(string zoneId)
		{
			// nothing yet
		}

		public void LoadOfferWall()
		{
			// nothing yet
		}

		public void ShowOfferWall()
		{
			// nothing yet
		}

		public void LoadContextual(string context)
		{
			// NOTE: Android only feature. Do nothing
		}

		public void ShowContextual(string context)
		{
			// NOTE: Android only feature. Do nothing
		}

		public void TrackIap(string item, int priceUSCents, string currency)
		{
			// nothing yet
		}

		public void SetUserId(string userId)
		{
			// nothing yet
		}

		public void SetGender(string networkName, string gender)
		{
			// nothing yet
		}

		public void SetBirthday(string networkName, int year, int month, int day)
		{
			// nothing yet
		}

		public void SetAge(string networkName, int age)
		{
			// nothing yet
		}

		public void SetLocationTracking(string networkName, bool trackingEnabled)
		{
			// nothing yet
		}

		public void SetInterstitialKeywords(Dictionary<string, string> keywords)
		{
			// nothing yet
		}

		public void TrackAd(string msg)
		{
			// nothing yet
		}

		public void TrackAdController(string msg)
		{
			// nothing yet
		}

		/// <summary>
		/// Always false, so callers never offer a rewarded ad on iOS.
		/// </summary>
		public bool IsIncentivizedAvailable(string zoneId)
		{
			return false;
		}

		public string GetAdsSDKVersion()
		{
			// Same text the fallback returns for an unavailable version.
			return "Not Available";
		}
	}
}
