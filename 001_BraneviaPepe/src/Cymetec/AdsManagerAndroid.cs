using System.Collections.Generic;
using UnityEngine;

namespace Cymetec
{
	/// <summary>
	/// Android implementation that forwards every call to the static methods of one Java class;
	/// nothing reaches the plugin until Init has run.
	/// </summary>
	public class AdsManagerAndroid : IAdsManager
	{
		private AndroidJavaClass adsJavaClass;
		private bool isAdsSdkLoaded;

		public AdsManagerAndroid(GameObject host)
		{
			// nothing yet
		}

		public void TrackAdController(string msg)
		{
		}

		/// <summary>
		/// Runs once: later calls see isAdsSdkLoaded set and return without re-reading the config
		/// or re-initialising the plugin.
		/// </summary>
		public void Init()
		{
			if(!isAdsSdkLoaded)
			{
				CymetecPlatformConfig platformConfig = CymetecPlatformConfig.LoadFromResources();
				this.adsJavaClass = new AndroidJavaClass("com.cymetec.unity.ads.UnityAdsManager");
				
				// Non-production builds initialise the plugin in testing mode.
				bool isTesting = !platformConfig.ProductionMode;
				this.adsJavaClass.CallStatic("init", isTesting);

				// Set only after the init call returns, so if creating the Java class or calling
				// init throws, the flag stays false and a later call retries.
				isAdsSdkLoaded = true;
			}
		}

		/// <summary>
		/// No loaded check here: called before Init, adsJavaClass is null and this throws.
		/// </summary>
		public string GetAdsSDKVersion()
		{
			string version = this.adsJavaClass.CallStatic<string>("getAdsSDKVersion");
			return version;
		}

		/// <summary>
		/// Also unguarded; before Init this throws rather than returning false.
		/// </summary>
		public bool IsIncentivizedAvailable(string zoneId)
		{
			bool isAvailable = this.adsJavaClass.CallStatic<bool>("isIncentivizedAvailable", zoneId);
			return isAvailable;
		}

		public void SetBannerLayout(int x, int y, int width, int height)
		{
			if(this.isAdsSdkLoaded)
			{
				this.adsJavaClass.CallStatic("setBannerLayout", x, y, width, height);
			}
		}

		public void ShowBanner()
		{
			if(this.isAdsSdkLoaded)
			{
				this.adsJavaClass.CallStatic("showBanner");
			}
		}

		public void HideBanner()
		{
			if(this.isAdsSdkLoaded)
			{
				this.adsJavaClass.CallStatic("hideBanner");
			}
		}

		public void LoadInterstitial()
		{
			if(this.isAdsSdkLoaded)
			{
				this.adsJavaClass.CallStatic("loadInterstitial");
			}
		}

		public void ShowInterstitial()
		{
			if(this.isAdsSdkLoaded)
			{
				this.adsJavaClass.CallStatic("showInterstitial");
			}
		}

		public void LoadIncentivized(string zoneId)
		{
			if(this.isAdsSdkLoaded)
			{
				this.adsJavaClass.CallStatic("loadIncentivized", zoneId);
			}
		}

		public void ShowIncentivized(string zoneId)
		{
			if(this.isAdsSdkLoaded)
			{
				this.adsJavaClass.CallStatic("showIncentivized", zoneId);
			}
		}

		public void LoadOfferWall()
		{
			if(this.isAdsSdkLoaded)
			{
				this.adsJavaClass.CallStatic("loadOfferWall");
			}
		}

		public void ShowOfferWall()
		{
			if(this.isAdsSdkLoaded)
			{
				this.adsJavaClass.CallStatic("showOfferWall");
			}
		}

		public void LoadContextual(string context)
		{
		}

		public void ShowContextual(string context)
		{
		}

		public void TrackIap(string item, int priceUSCents, string currency)
		{
			// For compatibility with iOS. Keep function stub.
		}

		public void SetUserId(string userId)
		{
			// IMPORTANT: should only be called as close to the user loggin in as possible.
			// Will cause incorrect LT_V calc if called too early, etc
			
			if(this.isAdsSdkLoaded)
			{
				this.adsJavaClass.CallStatic("putAdsUserId", userId);
			}
		}

		/// <summary>
		/// Unlike the other setters, the targeting setters swallow any exception from the Java
		/// call, so a failure is silent.
		/// </summary>
		public void SetGender(string networkName, string gender)
		{
			// Network name is the ad network to which the data applies (unityads, chartboost, applovin)
			// Gender is a case insensitive string holding either "M", "F", or "U" for Male Female, Unkown
			// Ad networks choose what information to use for targeting
			
			try
			{
				if(this.isAdsSdkLoaded)
				{
					this.adsJavaClass.CallStatic("putAdsGender", networkName, gender);
				}
			}
			catch
			{
				return;
			}
		}

		public void SetBirthday(string networkName, int year, int month, int day)
		{
			// Network name is the ad network to which the data applies (unityads, chartboost, applovin)
			// Birthday is sent as a year-month-day string
			
			try
			{
				if(this.isAdsSdkLoaded)
				{
					// Parts are not zero-padded: 1990, 3, 7 gives "1990-3-7".
					const string format="{0}-{1}-{2}";
					var birthday=string.Format(format,year,month,day);
					this.adsJavaClass.CallStatic("putAdsBirthday", networkName, birthday);
				}
			}
			catch
			{
				return;
			}
		}

		public void SetAge(string networkName, int age)
		{
			// Network name is the ad network to which the data applies (unityads, chartboost, applovin)
			// Age is an int
			
			try
			{
				if(this.isAdsSdkLoaded)
				{
					this.adsJavaClass.CallStatic("putAdsAge", networkName, age);
				}
			}
			catch
			{
				return;
			}
		}

		public void SetLocationTracking(string networkName, bool trackingEnabled)
		{
			// Network name is the ad network to which the data applies (unityads, chartboost, applovin)
			
			try
			{
				if(this.isAdsSdkLoaded)
				{
					this.adsJavaClass.CallStatic("putAdsLocationTracking", networkName, trackingEnabled);
				}
			}
			catch
			{
				return;
			}
		}

		/// <summary>
		/// Expects exactly five comma-separated fields: event, viewed flag, network id, message, ad
		/// type.
		/// </summary>
		public void TrackAd(string msg)
		{
			if(!string.IsNullOrEmpty(msg))
			{
				// Empty entries are dropped, so an empty field or a comma inside the message
				// changes the count and the whole message is rejected.
				string[] parameters = msg.Split(new []{','}, System.StringSplitOptions.RemoveEmptyEntries);
				if(parameters.Length == 5)
				{
					AdEvent adEventValue = ToAdEvent(parameters[0]);
					// Any value other than "true" in any letter case counts as not viewed.
					bool viewed = string.Equals(parameters[1], "true", System.StringComparison.OrdinalIgnoreCase);
					string networkId = parameters[2];
					string message = parameters[3];
					AdType adType = ToAdType(parameters[4]);

					// Ad Event
					CymetecPlatform.Instance.TrackAd(adEventValue, viewed, networkId, message, adType);
				}
				else
				{
					Branevia.Util.DebugLog.Warning("Malformed input for tracking from Android Ads SDK. Received [" + msg + "]");
				}
			}
			else
			{
				Branevia.Util.DebugLog.Warning("Empty input for tracking from Android Ads SDK.");
			}
		}

		/// <summary>
		/// Exact, case-sensitive match; an unknown name falls back to AD_CLICKED, so it is counted
		/// as a click.
		/// </summary>
		private AdEvent ToAdEvent(string val)
		{
			AdEvent eventValue = AdEvent.AD_CLICKED;
			if(val == "AD_NETWORK_CONFIGURED")
			{
				eventValue = AdEvent.AD_NETWORK_CONFIGURED;
			}
			else if(val == "AD_NETWORK_CONFIGURE_FAILED")
			{
				eventValue = AdEvent.AD_NETWORK_CONFIGURE_FAILED;
			}
			else if(val == "AD_LOAD_REQUESTED")
			{
				eventValue = AdEvent.AD_LOAD_REQUESTED;
			}
			else if(val == "AD_LOAD_SUCCEEDED")
			{
				eventValue = AdEvent.AD_LOAD_SUCCEEDED;
			}
			else if(val == "AD_LOAD_FAILED")
			{
				eventValue = AdEvent.AD_LOAD_FAILED;
			}
			else if(val == "AD_DISPLAY_REQUESTED")
			{
				eventValue = AdEvent.AD_DISPLAY_REQUESTED;
			}
			else if(val == "AD_DISPLAY_FAILED")
			{
				eventValue = AdEvent.AD_DISPLAY_FAILED;
			}
			else if(val == "AD_DISPLAYED")
			{
				eventValue = AdEvent.AD_DISPLAYED;
			}
			else if(val == "AD_CLICKED")
			{
				eventValue = AdEvent.AD_CLICKED;
			}
			else if(val == "AD_DISMISSED")
			{
				eventValue = AdEvent.AD_DISMISSED;
			}
			else if(val == "AD_IMPRESSION")
			{
				eventValue = AdEvent.AD_IMPRESSION;
			}
			return eventValue;
		}

		/// <summary>
		/// Exact, case-sensitive match; unknown names map to NONE.
		/// </summary>
		private AdType ToAdType(string val)
		{
			AdType typeValue = AdType.NONE;
			if(val == "BANNER")
			{
				typeValue = AdType.BANNER;
			}
			else if(val == "INTERSTITIAL")
			{
				typeValue = AdType.INTERSTITIAL;
			}
			else if(val == "INCENTIVIZED")
			{
				typeValue = AdType.INCENTIVIZED;
			}
			else if(val == "OFFERWALL")
			{
				typeValue = AdType.OFFERWALL;
			}
			return typeValue;
		}

		/// <summary>
		/// Unguarded: before Init this throws; a null dictionary also throws. Each entry is sent as
		/// its own call.
		/// </summary>
		public void SetInterstitialKeywords(Dictionary<string, string> keywords)
		{
			// Iterates over data from parameters received from server
			foreach(KeyValuePair<string, string> entry in keywords)
			{
				this.adsJavaClass.CallStatic("putAdsKeyword", entry.Key, entry.Value);
			}
		}
	}
}
