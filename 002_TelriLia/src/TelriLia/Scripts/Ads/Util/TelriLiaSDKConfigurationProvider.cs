/*
 * Builds per-platform ad SDK settings from a JSON text asset that is loaded from Resources once
 * and cached in a static instance of this class. The public Create*Configuration methods fill a
 * fresh TelriLiaSDKConfiguration for iPhone, iPad or Android by calling one private getter per
 * field, and isDebug picks the Debug* or Production* section of that platform. Interstitial,
 * banner and rewarded ad unit ids first ask CymetecPlatform.Instance for a remote variable and use
 * the file value only when the remote value is null or empty. Init ids and Tapjoy values come only
 * from the file, and the editor configuration uses neither source.
 */
using System;
using System.IO;
using Cymetec;
using UnityEngine;

namespace TelriLia.Scripts.Ads.Util {
	/// <summary>
	/// [Serializable] together with the public fields lets JsonUtility.FromJson fill the six
	/// configuration fields, matching the JSON keys to the field names. Renaming a field stops it
	/// from being read from an existing file.
	/// </summary>
	[Serializable]
	public class TelriLiaSDKConfigurationProvider {
		/// <summary>
		/// This is a Resources path with no file extension, because Resources.Load takes asset
		/// names without one. Combined with the file name it gives
		/// "CymetecPlatform/TelriLia/TelriLiaSDKConfiguration".
		/// </summary>
		public static readonly string ConfigurationFolderPath = "CymetecPlatform/TelriLia/";

		/// <summary>
		/// Changing this name or the folder above changes which asset the provider loads, so the
		/// JSON file must sit at that relative path under a Resources folder.
		/// </summary>
		public static readonly string ConfigurationFileName = "TelriLiaSDKConfiguration";

		/// <summary>
		/// There is one section for each platform and build mode. Each platform's getters read only
		/// their own Debug/Production pair, so the other four sections are ignored for that
		/// platform.
		/// </summary>
		public TelriLiaSDKConfiguration ProductionIPhoneTelriLiaSdkConfiguration;

		public TelriLiaSDKConfiguration ProductionIPadTelriLiaSdkConfiguration;

		public TelriLiaSDKConfiguration ProductionAndroidTelriLiaSdkConfiguration;

		public TelriLiaSDKConfiguration DebugIPhoneTelriLiaSdkConfiguration;

		public TelriLiaSDKConfiguration DebugIPadTelriLiaSdkConfiguration;

		public TelriLiaSDKConfiguration DebugAndroidTelriLiaSdkConfiguration;

		/// <summary>
		/// This holds the lazily loaded cache shared by every getter. It stays null until the first
		/// SharedProvider call.
		/// </summary>
		private static TelriLiaSDKConfigurationProvider _sharedProvider;

		/// <summary>
		/// The first call loads and deserializes the file, and later calls return the same
		/// instance. If the load yields null, the cache stays empty and the next call tries the
		/// load again.
		/// </summary>
		private static TelriLiaSDKConfigurationProvider SharedProvider() {
			if (_sharedProvider == null) {
				_sharedProvider = DeserializeInstanceFromConfigurationFile(Path.Combine(ConfigurationFolderPath, ConfigurationFileName));
			}

			return _sharedProvider;
		}

		/// <summary>
		/// Resources.Load returns null when no TextAsset exists at assetName. Reading .text then
		/// throws, so a missing file shows up as an exception at the first getter call instead of
		/// as empty ids.
		/// </summary>
		private static TelriLiaSDKConfigurationProvider DeserializeInstanceFromConfigurationFile(string assetName) {
			var configurationFileContent = Resources.Load<TextAsset>(assetName);

			// JsonUtility creates a new provider object and fills only its serialized instance
			// fields. The static path constants and the cache are not affected.
			return JsonUtility.FromJson<TelriLiaSDKConfigurationProvider>(configurationFileContent.text);
		}


		/// <summary>
		/// There is no remote lookup for the init id. For example, isDebug true returns
		/// DebugIPhoneTelriLiaSdkConfiguration.MopubInitAdUnitId and false returns the Production
		/// one.
		/// </summary>
		private static string GetIPhoneMopubInitAdUnitId(bool isDebug) {
			var mopubInitAdUnitId = string.Empty;

			if (isDebug) {
				mopubInitAdUnitId = SharedProvider().DebugIPhoneTelriLiaSdkConfiguration.MopubInitAdUnitId;
			} else {
				mopubInitAdUnitId = SharedProvider().ProductionIPhoneTelriLiaSdkConfiguration.MopubInitAdUnitId;
			}

			return mopubInitAdUnitId;
		}

		/// <summary>
		/// The remote value is checked before isDebug is looked at, so a non-empty remote id
		/// applies to debug and production builds alike. For example, if the remote returns "X",
		/// the method returns "X" even when isDebug is true. If it returns "", the file is read
		/// instead.
		/// </summary>
		private static string GetIphoneMopubInterstitialAdUnitId(bool isDebug) {
			// load from remote
			string remoteAdsId = CymetecPlatform.Instance.GetVariableValue<string>("ads_interstitial_mopub_id_iphone");
			// Both null and "" count as "not set remotely", so an unset remote variable falls
			// through to the build's file value.
			if (!string.IsNullOrEmpty(remoteAdsId)) {
				return remoteAdsId;
			}

			// load from local build setting
			var mopubInterstitialAdUnitId = string.Empty;

			if (isDebug) {
				mopubInterstitialAdUnitId = SharedProvider().DebugIPhoneTelriLiaSdkConfiguration.MopubInterstitialAdUnitId;
			} else {
				mopubInterstitialAdUnitId = SharedProvider().ProductionIPhoneTelriLiaSdkConfiguration.MopubInterstitialAdUnitId;
			}

			return mopubInterstitialAdUnitId;
		}

		/// <summary>
		/// This uses the same remote-then-file order as the interstitial getter, with the
		/// banner-specific iPhone remote key.
		/// </summary>
		private static string GetIphoneMopubBannerAdUnitId(bool isDebug) {
			// load from remote
			string remoteAdsId = CymetecPlatform.Instance.GetVariableValue<string>("ads_banner_mopub_id_iphone");
			if (!string.IsNullOrEmpty(remoteAdsId)) {
				return remoteAdsId;
			}

			// load from local build setting
			var mopubBannerAdUnitId = string.Empty;

			if (isDebug) {
				mopubBannerAdUnitId = SharedProvider().DebugIPhoneTelriLiaSdkConfiguration.MopubBannerAdUnitId;
			} else {
				mopubBannerAdUnitId = SharedProvider().ProductionIPhoneTelriLiaSdkConfiguration.MopubBannerAdUnitId;
			}

			return mopubBannerAdUnitId;
		}

		/// <summary>
		/// This uses the same remote-then-file order, keyed by the rewarded iPhone remote variable.
		/// </summary>
		private static string GetIphoneMopubRewardedAdUnitId(bool isDebug) {
			// load from remote
			string remoteAdsId = CymetecPlatform.Instance.GetVariableValue<string>("ads_rewarded_mopub_id_iphone");
			if (!string.IsNullOrEmpty(remoteAdsId)) {
				return remoteAdsId;
			}

			// load from local build setting
			var mopubRewardedAdUnitId = string.Empty;

			if (isDebug) {
				mopubRewardedAdUnitId = SharedProvider().DebugIPhoneTelriLiaSdkConfiguration.MopubRewardedAdUnitId;
			} else {
				mopubRewardedAdUnitId = SharedProvider().ProductionIPhoneTelriLiaSdkConfiguration.MopubRewardedAdUnitId;
			}

			return mopubRewardedAdUnitId;
		}

		/// <summary>
		/// The Tapjoy placement is read only from the file section chosen by isDebug, with no
		/// remote override.
		/// </summary>
		private static string GetIphoneTapjoyOfferwallPlacement(bool isDebug) {
			var tapjoyOfferwallPlacement = string.Empty;

			if (isDebug) {
				tapjoyOfferwallPlacement = SharedProvider().DebugIPhoneTelriLiaSdkConfiguration.TapjoyOfferwallPlacement;
			} else {
				tapjoyOfferwallPlacement = SharedProvider().ProductionIPhoneTelriLiaSdkConfiguration.TapjoyOfferwallPlacement;
			}

			return tapjoyOfferwallPlacement;
		}

		/// <summary>
		/// The Tapjoy API key is likewise file-only and is chosen between the Debug and Production
		/// iPhone sections.
		/// </summary>
		private static string GetIphoneTapjoyOfferwallApiKey(bool isDebug) {
			var tapjoyOfferwallApiKey = string.Empty;

			if (isDebug) {
				tapjoyOfferwallApiKey = SharedProvider().DebugIPhoneTelriLiaSdkConfiguration.TapjoyOfferwallApiKey;
			} else {
				tapjoyOfferwallApiKey = SharedProvider().ProductionIPhoneTelriLiaSdkConfiguration.TapjoyOfferwallApiKey;
			}

			return tapjoyOfferwallApiKey;
		}


		/// <summary>
		/// These iPad getters mirror the iPhone ones but read the DebugIPad/ProductionIPad
		/// sections, so iPad ids can differ from iPhone ids.
		/// </summary>
		private static string GetIpadMopubInitAdUnitId(bool isDebug) {
			var mopubInitAdUnitId = string.Empty;

			if (isDebug) {
				mopubInitAdUnitId = SharedProvider().DebugIPadTelriLiaSdkConfiguration.MopubInitAdUnitId;
			} else {
				mopubInitAdUnitId = SharedProvider().ProductionIPadTelriLiaSdkConfiguration.MopubInitAdUnitId;
			}

			return mopubInitAdUnitId;
		}

		/// <summary>
		/// The iPad remote keys end in "_ipad", so a remote override set for iPhone does not affect
		/// iPad.
		/// </summary>
		private static string GetIpadMopubInterstitialAdUnitId(bool isDebug) {
			// load from remote
			string remoteAdsId = CymetecPlatform.Instance.GetVariableValue<string>("ads_interstitial_mopub_id_ipad");
			if (!string.IsNullOrEmpty(remoteAdsId)) {
				return remoteAdsId;
			}

			// load from local build setting
			var mopubInterstitialAdUnitId = string.Empty;

			if (isDebug) {
				mopubInterstitialAdUnitId = SharedProvider().DebugIPadTelriLiaSdkConfiguration.MopubInterstitialAdUnitId;
			} else {
				mopubInterstitialAdUnitId = SharedProvider().ProductionIPadTelriLiaSdkConfiguration.MopubInterstitialAdUnitId;
			}

			return mopubInterstitialAdUnitId;
		}

		private static string GetIpadMopubBannerAdUnitId(bool isDebug) {
			// load from remote
			string remoteAdsId = CymetecPlatform.Instance.GetVariableValue<string>("ads_banner_mopub_id_ipad");
			if (!string.IsNullOrEmpty(remoteAdsId)) {
				return remoteAdsId;
			}

			// load from local build setting
			var mopubBannerAdUnitId = string.Empty;

			if (isDebug) {
				mopubBannerAdUnitId = SharedProvider().DebugIPadTelriLiaSdkConfiguration.MopubBannerAdUnitId;
			} else {
				mopubBannerAdUnitId = SharedProvider().ProductionIPadTelriLiaSdkConfiguration.MopubBannerAdUnitId;
			}

			return mopubBannerAdUnitId;
		}

		private static string GetIpadMopubRewardedAdUnitId(bool isDebug) {
			// load from remote
			string remoteAdsId = CymetecPlatform.Instance.GetVariableValue<string>("ads_rewarded_mopub_id_ipad");
			if (!string.IsNullOrEmpty(remoteAdsId)) {
				return remoteAdsId;
			}

			// load from local build setting
			var mopubRewardedAdUnitId = string.Empty;

			if (isDebug) {
				mopubRewardedAdUnitId = SharedProvider().DebugIPadTelriLiaSdkConfiguration.MopubRewardedAdUnitId;
			} else {
				mopubRewardedAdUnitId = SharedProvider().ProductionIPadTelriLiaSdkConfiguration.MopubRewardedAdUnitId;
			}

			return mopubRewardedAdUnitId;
		}

		/// <summary>
		/// This is file-only, like the iPhone Tapjoy getters.
		/// </summary>
		private static string GetIpadTapjoyOfferwallPlacement(bool isDebug) {
			var tapjoyOfferwallPlacement = string.Empty;

			if (isDebug) {
				tapjoyOfferwallPlacement = SharedProvider().DebugIPadTelriLiaSdkConfiguration.TapjoyOfferwallPlacement;
			} else {
				tapjoyOfferwallPlacement = SharedProvider().ProductionIPadTelriLiaSdkConfiguration.TapjoyOfferwallPlacement;
			}

			return tapjoyOfferwallPlacement;
		}

		/// <summary>
		/// The iPad Tapjoy API key comes from the file only.
		/// </summary>
		private static string GetIpadTapjoyOfferwallApiKey(bool isDebug) {
			var tapjoyOfferwallApiKey = string.Empty;

			if (isDebug) {
				tapjoyOfferwallApiKey = SharedProvider().DebugIPadTelriLiaSdkConfiguration.TapjoyOfferwallApiKey;
			} else {
				tapjoyOfferwallApiKey = SharedProvider().ProductionIPadTelriLiaSdkConfiguration.TapjoyOfferwallApiKey;
			}

			return tapjoyOfferwallApiKey;
		}


		/// <summary>
		/// The Android getters follow the same split: init and Tapjoy values come only from the
		/// Android file sections, and interstitial, banner and rewarded ids check "_android" remote
		/// keys first.
		/// </summary>
		private static string GetAndroidMopubInitAdUnitId(bool isDebug) {
			var mopubInitAdUnitId = string.Empty;

			if (isDebug) {
				mopubInitAdUnitId = SharedProvider().DebugAndroidTelriLiaSdkConfiguration.MopubInitAdUnitId;
			} else {
				mopubInitAdUnitId = SharedProvider().ProductionAndroidTelriLiaSdkConfiguration.MopubInitAdUnitId;
			}

			return mopubInitAdUnitId;
		}

		/// <summary>
		/// A non-empty remote value here overrides both Android sections regardless of isDebug.
		/// </summary>
		private static string GetAndroidMopubInterstitialAdUnitId(bool isDebug) {
			// load from remote
			string remoteAdsId = CymetecPlatform.Instance.GetVariableValue<string>("ads_interstitial_mopub_id_android");
			if (!string.IsNullOrEmpty(remoteAdsId)) {
				return remoteAdsId;
			}

			// load from local build setting
			var mopubInterstitialAdUnitId = string.Empty;

			if (isDebug) {
				mopubInterstitialAdUnitId = SharedProvider().DebugAndroidTelriLiaSdkConfiguration.MopubInterstitialAdUnitId;
			} else {
				mopubInterstitialAdUnitId = SharedProvider().ProductionAndroidTelriLiaSdkConfiguration.MopubInterstitialAdUnitId;
			}

			return mopubInterstitialAdUnitId;
		}

		private static string GetAndroidMopubBannerAdUnitId(bool isDebug) {
			// load from remote
			string remoteAdsId = CymetecPlatform.Instance.GetVariableValue<string>("ads_banner_mopub_id_android");
			if (!string.IsNullOrEmpty(remoteAdsId)) {
				return remoteAdsId;
			}

			// load from local build setting
			var mopubBannerAdUnitId = string.Empty;

			if (isDebug) {
				mopubBannerAdUnitId = SharedProvider().DebugAndroidTelriLiaSdkConfiguration.MopubBannerAdUnitId;
			} else {
				mopubBannerAdUnitId = SharedProvider().ProductionAndroidTelriLiaSdkConfiguration.MopubBannerAdUnitId;
			}

			return mopubBannerAdUnitId;
		}

		private static string GetAndroidMopubRewardedAdUnitId(bool isDebug) {
			// load from remote
			string remoteAdsId = CymetecPlatform.Instance.GetVariableValue<string>("ads_rewarded_mopub_id_android");
			if (!string.IsNullOrEmpty(remoteAdsId)) {
				return remoteAdsId;
			}

			// load from local build setting
			var mopubRewardedAdUnitId = string.Empty;

			if (isDebug) {
				mopubRewardedAdUnitId = SharedProvider().DebugAndroidTelriLiaSdkConfiguration.MopubRewardedAdUnitId;
			} else {
				mopubRewardedAdUnitId = SharedProvider().ProductionAndroidTelriLiaSdkConfiguration.MopubRewardedAdUnitId;
			}

			return mopubRewardedAdUnitId;
		}

		/// <summary>
		/// The Android offerwall placement comes from the file only.
		/// </summary>
		private static string GetAndroidTapjoyOfferwallPlacement(bool isDebug) {
			var tapjoyOfferwallPlacement = string.Empty;

			if (isDebug) {
				tapjoyOfferwallPlacement = SharedProvider().DebugAndroidTelriLiaSdkConfiguration.TapjoyOfferwallPlacement;
			} else {
				tapjoyOfferwallPlacement = SharedProvider().ProductionAndroidTelriLiaSdkConfiguration.TapjoyOfferwallPlacement;
			}

			return tapjoyOfferwallPlacement;
		}

		/// <summary>
		/// The Android offerwall API key comes from the file only.
		/// </summary>
		private static string GetAndroidTapjoyOfferwallApiKey(bool isDebug) {
			var tapjoyOfferwallApiKey = string.Empty;

			if (isDebug) {
				tapjoyOfferwallApiKey = SharedProvider().DebugAndroidTelriLiaSdkConfiguration.TapjoyOfferwallApiKey;
			} else {
				tapjoyOfferwallApiKey = SharedProvider().ProductionAndroidTelriLiaSdkConfiguration.TapjoyOfferwallApiKey;
			}

			return tapjoyOfferwallApiKey;
		}


		/// <summary>
		/// Each call builds a new object. The first initializer triggers the one-time file load if
		/// nothing is cached yet. The remote lookups run again on every call, so two calls can
		/// return different ad ids if the remote variables change in between.
		/// </summary>
		public static TelriLiaSDKConfiguration CreateIPhoneConfiguration(bool isDebug) {
			var configuration = new TelriLiaSDKConfiguration {
				MopubInitAdUnitId = GetIPhoneMopubInitAdUnitId(isDebug),
				MopubInterstitialAdUnitId = GetIphoneMopubInterstitialAdUnitId(isDebug),
				MopubBannerAdUnitId = GetIphoneMopubBannerAdUnitId(isDebug),
				MopubRewardedAdUnitId = GetIphoneMopubRewardedAdUnitId(isDebug),
				TapjoyOfferwallPlacement = GetIphoneTapjoyOfferwallPlacement(isDebug),
				TapjoyOfferwallApiKey = GetIphoneTapjoyOfferwallApiKey(isDebug)
			};

			return configuration;
		}

		/// <summary>
		/// This builds the iPad result the same way, so each call repeats the three remote lookups
		/// but reuses the cached file.
		/// </summary>
		public static TelriLiaSDKConfiguration CreateIPadConfiguration(bool isDebug) {
			var configuration = new TelriLiaSDKConfiguration {
				MopubInitAdUnitId = GetIpadMopubInitAdUnitId(isDebug),
				MopubInterstitialAdUnitId = GetIpadMopubInterstitialAdUnitId(isDebug),
				MopubBannerAdUnitId = GetIpadMopubBannerAdUnitId(isDebug),
				MopubRewardedAdUnitId = GetIpadMopubRewardedAdUnitId(isDebug),
				TapjoyOfferwallPlacement = GetIpadTapjoyOfferwallPlacement(isDebug),
				TapjoyOfferwallApiKey = GetIpadTapjoyOfferwallApiKey(isDebug)
			};

			return configuration;
		}

		/// <summary>
		/// This builds the Android result. A missing Android section in the JSON would surface when
		/// its fields are read here.
		/// </summary>
		public static TelriLiaSDKConfiguration CreateAndroidConfiguration(bool isDebug) {
			var configuration = new TelriLiaSDKConfiguration {
				MopubInitAdUnitId = GetAndroidMopubInitAdUnitId(isDebug),
				MopubInterstitialAdUnitId = GetAndroidMopubInterstitialAdUnitId(isDebug),
				MopubBannerAdUnitId = GetAndroidMopubBannerAdUnitId(isDebug),
				MopubRewardedAdUnitId = GetAndroidMopubRewardedAdUnitId(isDebug),
				TapjoyOfferwallPlacement = GetAndroidTapjoyOfferwallPlacement(isDebug),
				TapjoyOfferwallApiKey = GetAndroidTapjoyOfferwallApiKey(isDebug)
			};

			return configuration;
		}

		/// <summary>
		/// isDebug is ignored. All six fields are set to empty strings without reading the file or
		/// any remote variable, so this works even when the configuration asset is absent.
		/// </summary>
		public static TelriLiaSDKConfiguration CreateEditorConfiguration(bool isDebug) {
			var configuration = new TelriLiaSDKConfiguration {
				MopubInitAdUnitId = string.Empty,
				MopubInterstitialAdUnitId = string.Empty,
				MopubBannerAdUnitId = string.Empty,
				MopubRewardedAdUnitId = string.Empty,
				TapjoyOfferwallPlacement = string.Empty,
				TapjoyOfferwallApiKey = string.Empty
			};

			return configuration;
		}
	}
}
