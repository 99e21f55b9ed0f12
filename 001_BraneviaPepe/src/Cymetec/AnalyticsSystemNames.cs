/*
 * Holds the fixed string keys used by the analytics code: device-property keys, then event names,
 * all starting with sys., then parameter names grouped by event. Every member is a const string,
 * so the compiler copies each value into any assembly that reads it. A changed value therefore
 * takes effect there only after that assembly is rebuilt. Several constants in different groups
 * hold the same string and so name one key; they must change together or events will disagree on
 * that key.
 */
namespace Cymetec
{
    /// <summary>
    /// Static and stateless. Nothing here ties a parameter name to its event, so the group headings
    /// below are the only record of which keys belong to which event.
    /// </summary>
    public static class AnalyticsSystemNames
    {
        //-- SDK specific events and device fields
        public const string DeviceInfoAdvertisingIdentifierKey = "sys.advertising_id";
        /// <summary>
        /// Together with the advertising-id key just above and the four keys that follow, this
        /// forms the group of device identifier keys; each identifier has its own key, so none
        /// overwrites another.
        /// </summary>
        public const string DeviceInfoIdentifierForVendorKey = "sys.vendor_id";
        public const string DeviceInfoImei = "sys.imei";
        public const string DeviceInfoMacAddress = "sys.mac_address";
        public const string DeviceInfoSerial = "sys.serial";
        public const string DeviceInfoAndroidId = "sys.android_id";

        /// <summary>
        /// Descriptive device keys start here. sys.version, sys.os_version and sys.app_version are
        /// three different strings, so a value sent under one of them is not read under the others.
        /// </summary>
        public const string DeviceInfoPlatformKey = "sys.platform";
        public const string DeviceInfoVersionKey = "sys.version";
        public const string DeviceInfoOSVersionKey = "sys.os_version";
        public const string DeviceInfoDeviceKey = "sys.device";
        public const string DeviceInfoModelKey = "sys.model";
        public const string DeviceInfoIsRooted = "sys.is_rooted";
        public const string DeviceInfoLocaleKey = "sys.locale";
        public const string DeviceInfoLatKey = "sys.lat";
        public const string DeviceInfoLngKey = "sys.lng";
        public const string DeviceInfoAgeKey = "sys.age";
        public const string DeviceInfoGenderKey = "sys.gender";
        public const string DeviceInfoUserIDKey = "sys.user_id";
        public const string DeviceInfoFacebookIDKey = "sys.facebook_id";
        public const string DeviceInfoStore = "sys.store";
        public const string DeviceInfoPushEnabled = "sys.push_enabled";
        public const string DeviceInfoPushToken = "sys.push_token";
        public const string DeviceInfoBundle = "sys.bundle";
        public const string DeviceInfoAppVersion = "sys.app_version";
        public const string DeviceInfoBuildType = "sys.build";
        public const string DeviceInfoSDKVersion = "sys.sdk_version";
        public const string DeviceInfoAdsSDKVersion = "sys.ads_sdk_version";
        /// <summary>
        /// The key name ties this to Android, as sys.ios_bundle_version ties
        /// DeviceInfoBundleVersion to iOS; the two never share a key.
        /// </summary>
        public const string DeviceInfoVersionCodeKey = "sys.android_version_code";
        public const string DeviceInfoClientGeneratedIdentifierKey = "sys.client_generated_id";
        public const string DeviceInfoNetworkStateKey = "sys.network_state";
        /// <summary>
        /// A different key from sys.advertising_id, so the two advertising identifiers arrive under
        /// separate names even for the same device.
        /// </summary>
        public const string DeviceInfoGooglePlayAdIdKey = "sys.google_advertising_id";
        public const string DeviceInfoSystemMemory = "sys.system_memory";
        public const string DeviceInfoGraphicsMemory = "sys.graphics_memory";
        public const string DeviceInfoBundleVersion = "sys.ios_bundle_version";
        public const string DeviceInfoGpuNameKey = "sys.gpu_name";
        /// <summary>
        /// The key names its unit, megahertz, so a value sent under it is read as MHz;
        /// ProcessorCount beside it is a plain count.
        /// </summary>
        public const string DeviceInfoProcessorFrequencyKey = "sys.processor_frequency_mhz";
        public const string DeviceInfoProcessorCountKey = "sys.processor_count";
        public const string DeviceInfoCarrier = "sys.carrier";
        
        /// <summary>
        /// Event names begin here. They share the sys. prefix with the device keys above, so the
        /// prefix alone does not tell an event name from a device-property key.
        /// </summary>
        public const string Install = "sys.install";
        public const string AppOpen = "sys.app_open";
        public const string FTEFlow = "sys.fte_flow";
        public const string LevelUp = "sys.level_up";
        public const string Payment = "sys.payment";

        public const string Registration = "sys.registration";
        public const string GameTransaction = "sys.game_transaction";
        public const string Viral = "sys.viral";
        public const string Promo = "sys.promo";
        public const string Achievement = "sys.achievement";
        public const string Connect = "sys.connect";
        public const string Ad = "sys.ad";
        public const string ABTest = "sys.ab_test";
        public const string AdController = "sys.ad_controller";
        public const string Heartbeat = "sys.heartbeat";
        public const string OsDialogue = "sys.os_dialogue";
        public const string ErrorNotification = "sys.error_notification";
        public const string StartupTiming = "sys.startup_timing";
        public const string InstallTime = "sys.install_time";
        public const string FrameRate = "sys.framerate";
        public const string PushTokenReceived = "sys.push_token_received";
        public const string PushNotification = "sys.notification";
        public const string NotificationScheduled = "sys.notification_scheduled";
        public const string Message = "sys.message";
        public const string AppRatingPrompt = "sys.app_rating_prompt";
        public const string ClientMetrics = "sys.client_metrics";
        public const string DeeplinkOpened = "sys.deeplink_opened";

        /// Params for a GameTransaction.
        public const string ParamTxnType = "transaction_type";
        /// <summary>
        /// Same string as ParamGameTransactionMemo, just as ParamTxnType equals
        /// ParamGameTransactionType. Both names in each pair yield one key, so changing only one of
        /// them splits the data across two keys.
        /// </summary>
        public const string ParamTxnMemo = "memo";
        /// <summary>
        /// Unlike every other parameter name here, this and ParamTxnBalanceName carry the sys.
        /// prefix and end in a slash; no other value in this class does.
        /// </summary>
        public const string ParamTxnItemName = "sys.item/";
        public const string ParamTxnBalanceName = "sys.balance/";

        /// Params for App Open
        public const string ParamAppOpenLevel = "level";
        public const string ParamAppOpenWarmStart = "is_warm_start";

        /// Params for FTEFlow
        public const string ParamFteStep = "step";
        public const string ParamFteComplete = "fte_complete";
        public const string ParamFteSkip = "skip";
        /// <summary>
        /// Same string as ParamInstallTime, so FTE-flow and install-time durations share the key
        /// duration.
        /// </summary>
        public const string ParamFteDuration = "duration";

        /// Params for LevelUp
        public const string ParamLevelUpPreviousLevel = "previous_level";
        /// <summary>
        /// Same string as ParamAppOpenLevel, so app-open and level-up events report the current
        /// level under one key; only the old level gets a separate key, previous_level.
        /// </summary>
        public const string ParamLevelUpNewLevel = "level";

        /// Params for first-time Payment Messages.
        /// Params for a Payment.
        public const string UsdCurrency = "USD";
        public const string ParamPaymentSuccess = "success";
        /// <summary>
        /// Same string as ParamRegError, so payment and registration failures are both reported
        /// under error; ParamPaymentSuccess is the matching success key.
        /// </summary>
        public const string ParamPaymentError = "error";
        /// <summary>
        /// Sits beside the UsdCurrency value above, which is the ISO 4217 code for US dollars and
        /// is a value rather than a key. The local amount and its currency type go under the next
        /// two keys.
        /// </summary>
        public const string ParamPaymentAmountUS = "amount_us";
        public const string ParamPaymentLocalCurrencyType = "local_currency_type";
        public const string ParamPaymentAmountLocal = "amount_local";
        public const string ParamPaymentSpecialId = "special_id";
        public const string ParamPaymentSpecial = "special";
        public const string ParamPaymentStoreSku = "store_sku";
        public const string ParamPaymentGameSku = "game_sku";
        public const string ParamPaymentPaymentId = "payment_id";
        /// <summary>
        /// Same string as ParamGameTransactionContext, so payments and game transactions share the
        /// context key.
        /// </summary>
        public const string ParamPaymentContext = "context";
        /// <summary>
        /// Params for a GameTransaction.
        /// </summary>
        public const string ParamGameTransactionTransactionId = "titan_transaction_id";
        public const string ParamGameTransactionItemId = "item_id";
        public const string ParamGameTransactionItemQuantity = "quantity";
        public const string ParamGameTransactionItemBalance = "balance";
        public const string ParamGameTransactionType = "transaction_type";
        public const string ParamGameTransactionContext = "context";
        public const string ParamGameTransactionLedgerId = "ledger_id";
        public const string ParamGameTransactionMemo = "memo";
        public const string ParamGameTransactionCategoryId = "item_category_id";
        /// <summary>
        /// Params for Registration.
        /// </summary>
        public const string ParamRegEmail = "email";
        public const string ParamRegType = "registration_type";
        public const string ParamRegError = "error";
        public const string ParamRegIsNew = "is_new";
        /// <summary>
        /// Params for Viral.
        /// </summary>
        public const string ParamViralType = "viral_type";
        /// <summary>
        /// Params for Promo.
        /// </summary>
        public const string ParamPromoAction = "action";
        /// <summary>
        /// Same string as ParamErrorNotificationType; both events use the bare key type.
        /// </summary>
        public const string ParamPromoType = "type";
        public const string ParamPromoId = "promo_id";
        /// <summary>
        /// Params for Achievement.
        /// </summary>
        public const string ParamAchievementId = "achievement_id";
        public const string ParamAchievementName = "achievement_name";
        public const string ParamAchievementSystem = "achievement_system";
        public const string ParamConnection = "connection";
        /// <summary>
        /// Params for Connect.
        /// </summary>
        public const string ParamConnectFirstName = "first_name";
        public const string ParamConnectLastName = "last_name";
        public const string ParamConnectGender = "gender";
        public const string ParamConnectDateOfBirthYear = "birth_year";
        public const string ParamConnectDateOfBirthMonth = "birth_month";
        public const string ParamConnectDateOfBirthDay = "birth_day";
        /// <summary>
        /// A fourth, separate key beside birth_year, birth_month and birth_day, so a whole date and
        /// a date sent in parts arrive under different names.
        /// </summary>
        public const string ParamConnectDateOfBirth = "birthday";
        public const string ParamConnectId = "id";
        /// <summary>
        /// Same string as ParamRegEmail, so connect and registration events share the email key.
        /// </summary>
        public const string ParamConnectEmail = "email";
        /// <summary>
        /// Named with a lower-case p, like the two OS-dialogue names below. C# names are
        /// case-sensitive, so callers must use this exact spelling.
        /// </summary>
        public const string paramChannelId = "channel_id";
        /// <summary>
        /// Params for Ad.
        /// </summary>
        public const string ParamAdEvent = "ad_event";
        /// <summary>
        /// ad_event, is_backfill, ad_failure_reason, ad_network and ad_type are all separate keys.
        /// The mediator has yet another key, ParamAdMediator, kept under its own heading further
        /// down.
        /// </summary>
        public const string ParamAdIsBackfill = "is_backfill";
        public const string ParamAdFailureReason = "ad_failure_reason";
        public const string ParamAdNetwork = "ad_network";
        public const string ParamAdType = "ad_type";
        /// <summary>
        /// Params for AB Tests.
        /// </summary>
        public const string ParamABTestName = "test_name";
        public const string ParamABTestVariant = "variant";
        /// <summary>
        /// Params for OsDialogue.
        /// </summary>
        public const string ParamOsDialogueType = "dialogue_type";
        public const string paramOsDialogueEvent = "dialogue_event";
        public const string paramOsDialogueContext = "dialogue_context";
        /// <summary>
        /// ErrorNotification
        /// </summary>
        public const string ParamErrorNotificationType = "type";
        /// <summary>
        /// StartupTiming params
        /// </summary>
        public const string ParamStartupTimingPhaseCompleted = "phase_completed";
        /// <summary>
        /// phase_completed, phase_time and total_time are separate keys, so a per-phase time and
        /// the total time never overwrite each other; first_open is a fourth key in this group.
        /// </summary>
        public const string ParamStartupTimingPhaseTime = "phase_time";
        public const string ParamStartupTimingTotalTime = "total_time";
        public const string ParamStartupFirstOpen = "first_open";
        /// <summary>
        /// InstallTime params
        /// </summary>
        public const string ParamInstallTime = "duration";
        /// <summary>
        /// Battery params
        /// </summary>
        public const string ParamBatteryLevel = "battery_level";
        /// <summary>
        /// Notification params
        /// </summary>
        public const string ParamNotificationType = "notification_type";
        /// <summary>
        /// notification_type and notification_payload sit apart from the sys.notification and
        /// sys.notification_scheduled event names, and nothing in this class links them.
        /// </summary>
        public const string ParamNotificationPayload = "notification_payload";
        /// <summary>
        /// Other app settings
        /// </summary>
        public const string ParamLocationTracking = "location_tracking";
        /// <summary>
        /// age_tracking and gender_tracking, like location_tracking, are parameter names distinct
        /// from the sys.age, sys.gender, sys.lat and sys.lng device keys.
        /// </summary>
        public const string ParamAgeTracking = "age_tracking";
        public const string ParamGenderTracking = "gender_tracking";
        /// <summary>
        /// Mediator Ads settings
        /// </summary>
        public const string ParamAdMediator = "ad_mediator";
        /// <summary>
        /// Message params
        /// </summary>
        public const string ParamMessageType = "message_type";
        public const string ParamMessageId = "message_id";
        public const string ParamMessageName = "message_name";
        public const string ParamMessageAction = "message_action";
        public const string ParamMessagePayload = "message_payload";
        /// <summary>
        /// PushToken params
        /// </summary>
        public const string ParamPushToken = "push_token";
    }
}
