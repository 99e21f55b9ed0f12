/*
 * Collects client telemetry and forwards it as named custom events, each with a dictionary of
 * extras, to the Cymetec platform tracker. One lazily created instance, on first access,
 * subscribes to routed error notifications, UI view-state changes and Unity's log callback. It
 * turns those into crash, memory-usage and client-error events on its own. The remaining public
 * Track methods are called from store, download, tutorial, battle and start-up code. They build
 * extras from their arguments plus live inventory and account state, and they all go through
 * SendAnalyticsEvent. The only state built up over time is the per-service start-up table that the
 * final parallel-initialization event reports.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.FileManagement;
using Branevia.Pepe.Common.FileManagement.GameContent.Bundles;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Frictionless;
using Cymetec;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Profiling;
using UnityEngine.Purchasing;

#endregion

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    #region

    using Branevia.Pepe.Core.PepePlatform.Services.Tutorial;
using EStoreIdentifier = Branevia.Pepe.Business.Gameplay.Inventory.EStoreIdentifier;

    #endregion

    /// <summary>
    /// Instances come only from Instance, because the constructor is private. Each Track method
    /// builds a fresh extras dictionary per call, so no two events share a dictionary.
    /// </summary>
    public class AnalyticsManager
    {
        #region Instances

        /// <summary>
        /// Backing field for the single instance; it stays null until Instance is first read.
        /// </summary>
        private static AnalyticsManager _instance;

        /// <summary>
        /// Reading this property the first time also starts the error, view-state and log
        /// subscriptions made in the constructor.
        /// </summary>
        public static AnalyticsManager Instance
        {
            get
            {
                // Creates the manager on the first read and returns the same object afterwards.
                // The constructor touches UIManager.Instance and the message router, so the first
                // read has to happen once those are usable. Later reads do no subscription work.
                return _instance ?? (_instance = new AnalyticsManager());
            }
        }
        #endregion

        #region ...PLATFORM...

        #region ...SYS

        /// <summary>
        /// Event names sent to the platform tracker. Several kinds of data share one name and
        /// differ only in their extras: every timed backend call is sent as server_call_series, and
        /// every store action is sent as store.
        /// </summary>
        private const string _eventClientCrash = "client_crash";
        private const string _eventClientError = "client_error";
        private const string _eventClientReset = "client_reset";
        private const string _eventClientSocialError = "client_social_error";
        private const string _eventClientGoogleTokenError = "client_google_token_error";
        private const string _eventClientMemoryUsage = "client_memory_usage";
        private const string _eventStore = "store";
        private const string _eventInfoButton = "info_button";
        private const string _eventClientServicesInitializationParallel = "client_services_initialization_parallel";
        private const string _serverCallSeries = "server_call_series";
        private const string _eventPayment = "sys.payment";
        private const string _tutorialFlow = "sys.fte_flow";
        private const string _contextualTutorialFlow = "fte_flow_contextual";

        private const string _eventStartContentDownload = "start_content_download";
        private const string _eventEndContentDownload = "end_content_download";
        private const string _eventStartBlockingContentDownload = "start_blocking_content_download";
        private const string _eventEndBlockingContentDownload = "end_blocking_content_download";

        private const string _eventAppOpen = "app_open";

        private const string _eventBenchmarkComplete = "benchmark_complete";

        private const string _eventDiscloseDownloadSizeOpen = "disclose_size_popup_shown";
        private const string _eventDiscloseDownloadSizeClose = "disclose_size_popup_closed";

        /// <summary>
        /// Start-up result for each client service, keyed by its analytics key such as
        /// gacha_service. SetupClientServicesInitialization and the Add...Initialization methods
        /// write it, and only TrackClientServicesInitializationParallel reads it. Entries are never
        /// removed.
        /// </summary>
        private readonly Dictionary<string, ClientServiceInitializationEntry> _clientServiceInitializationEntries;

        /// <summary>
        /// Chooses whether TrackPveEvent and TrackPvpEvent report a battle start or a battle end.
        /// Only the end variant carries the victory flag.
        /// </summary>
        public enum PrankAnalyticsEvent
        {
            PrankStart,
            PrankEnd
        }

        /// <summary>
        /// Runs once, on the first read of Instance. It hooks three event sources whose callbacks
        /// then produce events with no outside Track call.
        /// </summary>
        private AnalyticsManager()
        {
            _clientServiceInitializationEntries = new Dictionary<string, ClientServiceInitializationEntry>();

            // Every ErrorNotificationMessage sent through MessageRouter becomes a client_crash
            // event via ErrorHandler.
            MessageRouter.AddListener<ErrorNotificationMessage>(ErrorHandler);
            // Transitions into and out of the PRANK view state trigger memory snapshots.
            UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChange;

            // Unity calls HandleLog for every log message in the process; HandleLog keeps only
            // exceptions, asserts and errors.
            Application.logMessageReceived += HandleLog;
        }

        /// <summary>
        /// Removes the three subscriptions made by the constructor, in the same order.
        /// </summary>
        ~AnalyticsManager()
        {
            MessageRouter.RemoveListener<ErrorNotificationMessage>(ErrorHandler);
            UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;

            Application.logMessageReceived -= HandleLog;
        }

        /// <summary>
        /// Takes a memory snapshot on entering the PRANK view (enter_battle true) and another on
        /// leaving it (false). layer and context are not used. The two checks are independent: a
        /// transition from PRANK to PRANK sends both, the entering snapshot first.
        /// </summary>
        private void OnAfterViewStateChange(string old, string current, int layer, object context)
        {
            if (current == "PRANK")
            {
                this.TrackClientMemoryUsage(true);
            }
            if (old == "PRANK")
            {
                this.TrackClientMemoryUsage(false);
            }
        }

        /// <summary>
        /// Extras keys shared by several builders, so the same field name goes out for success,
        /// duration and timestamp wherever they appear.
        /// </summary>
        private const string _successString = "success";
        private const string _durationString = "duration";
        private const string _timestampString = "timestamp";

        /// <summary>
        /// Passes the app-open signal to the platform's own tracker with no extras. TrackAppOpen,
        /// by contrast, sends a custom app_open event.
        /// </summary>
        public void TrackSysAppOpen()
        {
            CymetecPlatform.Instance.TrackAppOpen(null);
        }

        /// <summary>
        /// Sends app_open with the player's level and name. InventoryFacade is resolved from the
        /// service factory, so this can only run after that facade is registered.
        /// </summary>
        public void TrackAppOpen()
        {
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();

            var extras = new Dictionary<string, object>()
                             {
                                 {
                                     "player_level",
                                     inventory.PlayerExperience.Level
                                 },
                                 {
                                     "player_name",
                                     AccountSystem.Instance.Name
                                 },
                             };

            this.SendAnalyticsEvent(_eventAppOpen, extras, false);
        }

        /// <summary>
        /// Reports a failed purchase as sys.payment. The success field in the extras is always
        /// false, so this path is only for failures.
        /// </summary>
        public void TrackSysPaymentError(
            Product product,
            int usdPrice,
            string purchaseFailureReason,
            string defaultTransactionStore,
            string purchaseFailureErrorCode,
            string purchaseFailureErrorMessage)
        {
            var extras = GetSysPaymentExtras(
                product,
                usdPrice,
                purchaseFailureReason,
                defaultTransactionStore,
                purchaseFailureErrorCode,
                purchaseFailureErrorMessage);
            this.SendAnalyticsEvent(_eventPayment, extras, false);
        }

        /// <summary>
        /// Builds the payment-failure payload. It first scans the inventory twice: once for the
        /// store whose Name equals defaultTransactionStore, to report that store's version, and
        /// once to find out whether any live-ops event is running.
        /// </summary>
        private Dictionary<string, object> GetSysPaymentExtras(
            Product product,
            int usdPrice,
            string purchaseFailureReason,
            string defaultTransactionStore,
            string purchaseFailureErrorCode,
            string purchaseFailureErrorMessage)
        {
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            // Store items and live-ops events are read fresh from the inventory on each call, so
            // the payload reflects the state at the moment of failure.
            var playerStoreItems = inventory.GetItemsByType(EPlayerItemType.Store);
            PlayerItemStore playerStore = null;

            // Takes the first store item whose Name matches defaultTransactionStore and skips
            // items that are not PlayerItemStore. If nothing matches, playerStore stays null and
            // store_version_id is sent as an empty string.
            for (var i = 0; i < playerStoreItems.Count; i++)
            {
                var playerItemStore = playerStoreItems[i] as PlayerItemStore;
                if (playerItemStore == null)
                {
                    continue;
                }

                if (playerItemStore.Name != defaultTransactionStore)
                {
                    continue;
                }

                playerStore = playerItemStore;

                break;
            }

            // liveops_active turns true at the first PlayerItemLiveOpsEvent whose state is
            // Started. Other states and items of other types are skipped, and an empty list leaves
            // it false.
            var events = inventory.GetItemsByType(EPlayerItemType.LiveOpsEvent);
            var liveOpsActive = false;
            for (var i = 0; i < events.Count; i++)
            {
                var ev = events[i] as PlayerItemLiveOpsEvent;
                if (ev == null)
                {
                    continue;
                }

                if (ev.GetCurrentState() != ELiveOpsEventState.Started)
                {
                    continue;
                }

                liveOpsActive = true;
                break;
            }

            // amount_local is the localized price scaled to hundredths and truncated to int: 4.99
            // gives 499, and 0.999 gives 99. amount_us is usdPrice as passed. character_stats_sum
            // and eticket_balance are always null. Balances, level, name and user id are read live
            // when the failure is reported.
            var extras = new Dictionary<string, object>
                                   {
                                       { _successString, false },
                                       {
                                           "platform_error_message",
                                           purchaseFailureErrorMessage
                                       },
                                       {
                                           "platform_error_code",
                                           purchaseFailureErrorCode
                                       },
                                       {
                                           "error",
                                           purchaseFailureReason
                                       },
                                       {
                                           "amount_us",
                                           usdPrice
                                       },
                                       {
                                           "amount_local",
                                           (int)(product.metadata.localizedPrice * 100)
                                       },
                                       {
                                           "local_currency_type",
                                           product.metadata.isoCurrencyCode
                                       },
                                       { "store_sku", product.definition.storeSpecificId },
                                       {
                                           "liveops_active",
                                           liveOpsActive
                                       },
                                       {
                                           "store_version_id",
                                           playerStore != null ? playerStore.Version.ToString() : string.Empty
                                       },
                                       {
                                           "transaction_id",
                                           product.transactionID
                                       },
                                       {
                                           "player_level",
                                           inventory.PlayerExperience.Level
                                       },
                                       {
                                           "character_stats_sum",
                                           null
                                       },
                                       {
                                           "eticket_balance",
                                           null
                                       },
                                       {
                                           "gems_balance",
                                           inventory.Currency.Gem
                                       },
                                       {
                                           "gold_balance",
                                           inventory.Currency.Gold
                                       },
                                       {
                                           "player_name",
                                           AccountSystem.Instance.Name
                                       },
                                       {
                                           "pticket_balance",
                                           inventory.Token.GoldenTickets
                                       },
                                       {
                                           "ticket_balance",
                                           inventory.Token.Tickets
                                       },
                                       {
                                           "user_id",
                                           AccountSystem.Instance.Owner
                                       },
                                   };
            return extras;
        }


        /// <summary>
        /// Passes the end of start-up to the platform tracker; no custom event or extras are sent.
        /// </summary>
        public void TrackStartupComplete()
        {
            CymetecPlatform.Instance.StartupComplete();
        }

        /// <summary>
        /// Records that the download-size disclosure popup was shown. size is sent as given, in
        /// whatever unit the caller uses.
        /// </summary>
        public void TrackDiscloseDownloadSizeOpen(float size)
        {
            var extras = new Dictionary<string, object>
                                   {
                                       {
                                           "download_size",
                                           size
                                       },
                                   };
            this.SendAnalyticsEvent(_eventDiscloseDownloadSizeOpen, extras, false);
        }

        /// <summary>
        /// Records that the popup was closed; neverShowAgain goes out under the key
        /// remember_forever.
        /// </summary>
        public void TrackDiscloseDownloadSizeClose(float size, bool neverShowAgain)
        {
            var extras = new Dictionary<string, object>
                                   {
                                       {
                                           "download_size",
                                           size
                                       },
                                       {
                                           "remember_forever",
                                           neverShowAgain
                                       },
                                   };
            this.SendAnalyticsEvent(_eventDiscloseDownloadSizeClose, extras, false);
        }

        /// <summary>
        /// Wraps a service error in an ErrorNotificationMessage so both overloads can share
        /// GetClientCrashExtras. A null error is reported with code -1 and service Unknown. The
        /// message is always empty, and GetClientCrashExtras does not read Severity or Behaviour.
        /// </summary>
        public void TrackClientCrash(EClientCrashErrorType clientCrashErrorType, BaseServiceError error)
        {
            // Only Code, Service and Message from this message reach the event; the other fields
            // are set but never read by the crash builder.
            var errorMessage = new ErrorNotificationMessage()
                                   {
                                       Severity = EErrorSeverity.Warning,
                                       Behaviour = EErrorBehaviour.LogWarning,
                                       Code = error != null ? error.ErrorCode : -1,
                                       Message = string.Empty,
                                       Service = error != null ? error.Service : EServiceErrorGroup.Unknown,
                                   };

            this.SendAnalyticsEvent(_eventClientCrash, GetClientCrashExtras(clientCrashErrorType, errorMessage), false);
        }

        /// <summary>
        /// ErrorHandler uses this overload for routed notifications. error must not be null,
        /// because GetClientCrashExtras reads its Service, Code and Message.
        /// </summary>
        public void TrackClientCrash(EClientCrashErrorType clientCrashErrorType, ErrorNotificationMessage error)
        {
            this.SendAnalyticsEvent(_eventClientCrash, GetClientCrashExtras(clientCrashErrorType, error), false);
        }

        /// <summary>
        /// Produces two fields. error_type is a fixed string chosen from the crash type.
        /// error_description is a formatted line holding the service, code and message.
        /// </summary>
        private Dictionary<string, object> GetClientCrashExtras(
            EClientCrashErrorType clientCrashErrorType,
            ErrorNotificationMessage error)
        {
            var errorType = string.Empty;
            // Enum values with no case here leave error_type as an empty string.
            switch (clientCrashErrorType)
            {
                case EClientCrashErrorType.InternetError:
                    errorType = "internet_error";
                    break;
                case EClientCrashErrorType.UnhandledException:
                    errorType = "unhandled_exception";
                    break;
                case EClientCrashErrorType.ServiceError:
                    errorType = "service_error";
                    break;
            }

            // Example: a service error passed as null to the first overload gives a description
            // ending in Subservice: Unknown Error: -1 Msg: with nothing after Msg.
            var errorDescription = string.Format(
                "ClientServices: subservice has reported an error\nSubservice: {0} Error: {1} Msg: {2}",
                error.Service,
                error.Code,
                error.Message);

            var extras = new Dictionary<string, object>()
                             {
                                 {
                                     "error_type",
                                     errorType
                                 },
                                 {
                                     "error_description",
                                     errorDescription
                                 },
                             };
            return extras;
        }

        /// <summary>
        /// Routed error handler. Notifications whose behaviour is NetworkError are tagged
        /// internet_error, and every other behaviour is tagged service_error. This path never
        /// chooses UnhandledException.
        /// </summary>
        private void ErrorHandler(ErrorNotificationMessage error)
        {
            if (error.Behaviour == EErrorBehaviour.NetworkError)
            {
                this.TrackClientCrash(EClientCrashErrorType.InternetError, error);
            }
            else
            {
                this.TrackClientCrash(EClientCrashErrorType.ServiceError, error);
            }
        }

        /// <summary>
        /// Builds the client_error payload from one Unity log entry. is_kill is true only for
        /// LogType.Exception, and signal is always empty. Each call gets a new GUID as incident_id,
        /// so repeated identical logs stay separate events.
        /// </summary>
        private Dictionary<string, object> GetClientErrorExtras(string logString, string stackTrace, LogType logType)
        {
            var extras = new Dictionary<string, object>()
                             {
                                 { "exception", logString },
                                 { "is_kill", logType == LogType.Exception },
                                 { "signal", string.Empty },
                                 { "stacktrace", stackTrace },
                                 { "incident_id", System.Guid.NewGuid().ToString() },
                             };

            return extras;
        }

        /// <summary>
        /// Plain logs and warnings are excluded; only Exception, Assert and Error entries count.
        /// </summary>
        private bool CanHandle(LogType logType)
        {
            return logType == LogType.Exception || logType == LogType.Assert || logType == LogType.Error;
        }

        /// <summary>
        /// Callback for Application.logMessageReceived. It runs for every Unity log in the process
        /// from the moment the singleton exists.
        /// </summary>
        private void HandleLog(string logString, string stackTrace, LogType logType)
        {
            // Error-level messages that contain the view-frustum text are dropped, even though
            // CanHandle would accept them.
            if (CanHandle(logType) && !logString.Contains("Screen position out of view frustum"))
            {
                this.SendAnalyticsEvent(_eventClientError, GetClientErrorExtras(logString, stackTrace, logType), false);
            }
        }

        /// <summary>
        /// Sends client_reset with the caller's reason; isError goes out as error.
        /// </summary>
        public void TrackClientReset(string reason, bool isError)
        {
            var extras = new Dictionary<string, object>() { { "reason", reason }, { "error", isError }, };
            this.SendAnalyticsEvent(_eventClientReset, extras, false);
        }

        /// <summary>
        /// Sends client_social_error with all three strings passed through as given, nulls
        /// included.
        /// </summary>
        public void TrackClientSocialError(string message, string socialAction, string socialPlayerId)
        {
            var extras = new Dictionary<string, object>()
                             {
                                 { "social_player_id", socialPlayerId },
                                 { "social_error_message", message },
                                 { "social_action", socialAction },
                             };

            this.SendAnalyticsEvent(_eventClientSocialError, extras, false);
        }

        /// <summary>
        /// Sends client_google_token_error with the player id, the error text and the retry count
        /// the caller reached.
        /// </summary>
        public void TrackGoogleTokenError(string message, string socialPlayerId, int retries)
        {
            var extras = new Dictionary<string, object>()
                             {
                                 { "google_token_player_id", socialPlayerId },
                                 { "google_token_error", message },
                                 { "google_token_retries", retries }
                             };

            this.SendAnalyticsEvent(_eventClientGoogleTokenError, extras, false);
        }

        /// <summary>
        /// Snapshot of the Mono heap from the profiler. used is the bytes currently in use and heap
        /// is the reserved heap size, both longs. enterBattle separates the snapshot taken on
        /// entering the PRANK view from the one taken on leaving it.
        /// </summary>
        public void TrackClientMemoryUsage(bool enterBattle)
        {
            var extras = new Dictionary<string, object>
                             {
                                 {
                                     "used",
                                     Profiler.GetMonoUsedSizeLong()
                                 },
                                 {
                                     "heap",
                                     Profiler.GetMonoHeapSizeLong()
                                 },
                                 {
                                     "enter_battle",
                                     enterBattle
                                 },
                             };

            this.SendAnalyticsEvent(_eventClientMemoryUsage, extras, false);
        }

        /// <summary>
        /// startup_time is Time.realtimeSinceStartup in seconds at the moment of the call. The
        /// value measures start-up only if this is called when the benchmark finishes. device_model
        /// comes from SystemInfo.
        /// </summary>
        public void TrackBenchmarkComplete(int buildNumber)
        {
            var extras = new Dictionary<string, object>
                             {
                                 {
                                     "startup_time",
                                     Time.realtimeSinceStartup
                                 },
                                 {
                                     "build_number",
                                     buildNumber
                                 },
                                 {
                                     "device_model",
                                     SystemInfo.deviceModel
                                 }
                             };

            this.SendAnalyticsEvent(_eventBenchmarkComplete, extras, false);
        }

        /// <summary>
        /// Reports a product shown in a store as a store event whose action is
        /// store_product_impression, the same value as StoreAction.ShopProductImpression. price is
        /// a preformatted string and is not converted.
        /// </summary>
        public void TrackStoreProductDisplayEvent(
            string storeType,
            string storePlayerItemId,
            string productType,
            string productId,
            string playerId,
            string price,
            string productName,
            int availableCount)
        {
            // Unix time in whole milliseconds: the span from the Unix epoch to now in UTC,
            // truncated by the cast to long. For example, 1.5 seconds after the epoch gives 1500.
            var time = (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds;

            // user_id here is the playerId argument, not the account owner that other events read
            // from AccountSystem.
            var extras = new Dictionary<string, object>
                             {
                                 {
                                     "action",
                                     "store_product_impression"
                                 },
                                 {
                                     "time",
                                     time
                                 },
                                 {
                                     "store_type",
                                     storeType
                                 },
                                 {
                                     "store_player_item_id",
                                     storePlayerItemId
                                 },
                                 {
                                     "user_id",
                                     playerId
                                 },
                                 {
                                     "product_id",
                                     productId
                                 },
                                 {
                                     "product_type",
                                     productType
                                 },
                                 {
                                     "price",
                                     price
                                 },
                                 {
                                     "product_name",
                                     productName
                                 },
                                 {
                                     "available_count",
                                     availableCount
                                 }
                             };

            this.SendAnalyticsEvent(_eventStore, extras, false);
        }

        /// <summary>
        /// General store event. action is sent as given; StoreAction and ToStoreAction supply
        /// matching strings.
        /// </summary>
        public void TrackStoreEvent(
            string action,
            string storeVersion = null,
            string userId = null,
            string transactionId = null,
            string productId = null,
            string productPrice = null)
        {
            // Same Unix-millisecond calculation as in the impression event, so both kinds of store
            // event share a time scale.
            var time = (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds;

            // transaction_id, product_id and price fall back to the literal unknown when null.
            // store_version_id and user_id are sent as null.
            var extras = new Dictionary<string, object>
                             {
                                 {
                                     "action",
                                     action
                                 },
                                 {
                                     "store_version_id",
                                     storeVersion
                                 },
                                 {
                                     "user_id",
                                     userId
                                 },
                                 {
                                     "transaction_id",
                                     transactionId ?? "unknown"
                                 },
                                 {
                                     "time",
                                     time
                                 },
                                 {
                                     "product_id",
                                     productId ?? "unknown"
                                 },
                                 {
                                     "price",
                                     productPrice ?? "unknown"
                                 }
                             };

            this.SendAnalyticsEvent(_eventStore, extras, false);
        }

        /// <summary>
        /// Maps a store identifier to the StoreAction string of the same name; for example,
        /// GenericStore3 gives generic_store_3.
        /// </summary>
        public string ToStoreAction(EStoreIdentifier storeIdentifier)
        {
            switch (storeIdentifier)
            {
                case EStoreIdentifier.Buildings:
                    return "buildings";
                case EStoreIdentifier.Crates:
                    return "crates";
                case EStoreIdentifier.Gems:
                    return "gems";
                case EStoreIdentifier.Gold:
                    return "gold";
                case EStoreIdentifier.Tickets:
                    return "tickets";
                case EStoreIdentifier.SpecialOffer:
                    return "special_offer";
                case EStoreIdentifier.Toon:
                    return "toon";
                case EStoreIdentifier.League:
                    return "league";
                case EStoreIdentifier.GenericStore1:
                    return "generic_store_1";
                case EStoreIdentifier.GenericStore2:
                    return "generic_store_2";
                case EStoreIdentifier.GenericStore3:
                    return "generic_store_3";
                case EStoreIdentifier.GenericStore4:
                    return "generic_store_4";
                case EStoreIdentifier.GenericStore5:
                    return "generic_store_5";
                case EStoreIdentifier.GenericStore6:
                    return "generic_store_6";
                case EStoreIdentifier.GenericStore7:
                    return "generic_store_7";
                case EStoreIdentifier.GenericStore8:
                    return "generic_store_8";
                case EStoreIdentifier.GenericStore9:
                    return "generic_store_9";
                case EStoreIdentifier.GenericStore10:
                    return "generic_store_10";
                // Identifiers with no case map to an empty string instead of throwing.
                default:
                    return string.Empty;
            }
        }

        #region Analytic Strings

        /// <summary>
        /// Action values for the store event. The per-store values repeat the strings returned by
        /// ToStoreAction. If one list changes without the other, the same store is reported under
        /// two different actions.
        /// </summary>
        public static class StoreAction
        {
            public const string ShopOpen = "open_shop";
            public const string ShopBuildings = "buildings";
            public const string ShopCrates = "crates";
            public const string ShopGems = "gems";
            public const string ShopGold = "gold";
            public const string ShopTickets = "tickets";
            public const string ShopSpecialOffer = "special_offer";
            public const string ShopToon = "toon";
            public const string ShopLeague = "league";
            public const string ShopGenericStore1 = "generic_store_1";
            public const string ShopGenericStore2 = "generic_store_2";
            public const string ShopGenericStore3 = "generic_store_3";
            public const string ShopGenericStore4 = "generic_store_4";
            public const string ShopGenericStore5 = "generic_store_5";
            public const string ShopGenericStore6 = "generic_store_6";
            public const string ShopGenericStore7 = "generic_store_7";
            public const string ShopGenericStore8 = "generic_store_8";
            public const string ShopGenericStore9 = "generic_store_9";
            public const string ShopGenericStore10 = "generic_store_10";
            public const string ShopClickBuy = "click_buy";
            public const string ShopNotEnoughResources = "not_enough_resources";
            public const string ShopProductImpression = "store_product_impression";

            public const string TransactionSuccess = "transaction_success";
            public const string TransactionDeferred = "transaction_deferred";
            public const string ConversionSuccess = "conversion_success";
            public const string TransactionFail = "transaction_fail";
            public const string ConversionFail = "conversion_fail";

            public const string ShopClickFindResource = "find_resource";
            public const string ShopClickUpgrade = "upgrade_building";
            public const string ShopBuildingsChangeRegion = "building_change_region";
            public const string ShopConfirmPlaceBuilding = "confirm_place_building";
            public const string ShopCancelPlaceBuilding = "cancel_place_building";

            public const string InitializationSuccess = "store_init_success";
            public const string InitializationFailed = "store_init_failed";
            public const string ShopClose = "close_shop";
            public const string ShopInfoButtonClick = "shop_info_button_click";

            /// <summary>
            /// These prefixes end in an underscore, so appending a store name gives a complete
            /// action such as open_shop_gems.
            /// </summary>
            public const string ShopOpenPrefix = "open_shop_";
            public const string ShopClosePrefix = "close_shop_";
        }

        #endregion

        /// <summary>
        /// Convenience overload that takes the user id from AccountSystem.Instance.Owner. Its
        /// parameter order differs from the other overload: here actionCompleted is third and
        /// allianceId fourth. Positional calls must match the intended overload.
        /// </summary>
        public void TrackInfoButtonEvent(string name, string category, bool actionCompleted = false, string allianceId = "")
        {
            var userId = AccountSystem.Instance.Owner;
            // Forwards to the full overload, reordering the arguments into its userId, allianceId,
            // actionCompleted order.
            this.TrackInfoButtonEvent(name, category, userId, allianceId, actionCompleted);
        }

        public void TrackInfoButtonEvent(string name, string category, string userId, string allianceId, bool actionCompleted = false)
        {
            // transaction_id is always null for info-button events. allianceId arrives as an empty
            // string when the convenience overload's default is used.
            var extras = new Dictionary<string, object>()
                             {
                                 {
                                     "info_item_name",
                                     name
                                 },
                                 {
                                     "info_item_category",
                                     category
                                 },
                                 {
                                     "user_id",
                                     userId
                                 },
                                 {
                                     "transaction_id",
                                     null
                                 },
                                 {
                                     "alliance_id",
                                     allianceId
                                 },
                                 {
                                     "action_completed",
                                     actionCompleted
                                 }
                             };

            this.SendAnalyticsEvent(_eventInfoButton, extras, false);
        }

        /// <summary>
        /// Timing for one network request, sent under the literal event name network_api_request.
        /// time is the round trip in seconds as a float, and size is the downloaded byte count.
        /// </summary>
        public void TrackApiRequest(string relativePath, float roundTripSeconds, ulong downloadedSize)
        {
            var extras = new Dictionary<string, object>()
                             {
                                 {
                                     "path",
                                     relativePath
                                 },
                                 {
                                     "time",
                                     roundTripSeconds
                                 },
                                 {
                                     "size",
                                     downloadedSize
                                 }
                             };

            this.SendAnalyticsEvent("network_api_request", extras, false);
        }

        /// <summary>
        /// Seeds every known service with success false and zero duration and timestamp. A service
        /// that never reports therefore still shows up in the combined event, as failed. Calling
        /// this after services have reported resets their entries.
        /// </summary>
        public void SetupClientServicesInitialization()
        {
            // These keys must match the strings in the Add...Initialization methods below. A
            // mismatch would create a second entry instead of overwriting the seeded one.
            var keys = new List<string>()
                           {
                               "gacha_service",
                               "online_mission",
                               "revenge_service",
                               "matchmaking_service",
                               "store_service",
                               "resource_search_local",
                               "goal",
                               "periodic_reward",
                               "crate_delivery_service",
                               "battle_log",
                               "alliance_service",
                               "chat_message_storage_service",
                               "chat_service",
                               "live_ops_service",
                               "tutorial_service"
                           };

            // Goes through the same upsert as the Add methods, so calling this twice leaves one
            // entry per key.
            for (var i = 0; i < keys.Count; i++)
            {
                this.SetClientServiceInitialization(keys[i], false, 0, 0);
            }
        }

        /// <summary>
        /// Updates the entry if it exists, otherwise adds it. An existing entry is changed in
        /// place; it is a class, so the stored object itself changes. Repeated reports for a key
        /// keep only the latest values.
        /// </summary>
        private void SetClientServiceInitialization(string key, bool success, long duration, long timestamp)
        {
            if (_clientServiceInitializationEntries.ContainsKey(key))
            {
                var entry = _clientServiceInitializationEntries[key];
                entry.Success = success;
                entry.Duration = duration;
                entry.Timestamp = timestamp;
            }
            else
            {
                // The entry stores its own key so the flattening step can name fields from the
                // values alone.
                _clientServiceInitializationEntries.Add(key, new ClientServiceInitializationEntry(key, success, duration, timestamp));
            }
        }

        /// <summary>
        /// Each Add...Initialization method records one service's result under its fixed key.
        /// duration and timestamp are stored as given, in whatever units the caller measures.
        /// </summary>
        public void AddGachaServiceInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("gacha_service", success, duration, timestamp);
        }

        public void AddOnlineMissionServiceInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("online_mission", success, duration, timestamp);
        }

        public void AddRevengeServiceInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("revenge_service", success, duration, timestamp);
        }

        public void AddMatchmakingServiceInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("matchmaking_service", success, duration, timestamp);
        }

        public void AddStoreServiceInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("store_service", success, duration, timestamp);
        }

        public void AddResourceSearchLocalInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("resource_search_local", success, duration, timestamp);
        }

        public void AddGoalInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("goal", success, duration, timestamp);
        }

        public void AddPeriodicRewardInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("periodic_reward", success, duration, timestamp);
        }

        public void AddCrateDeliveryServiceInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("crate_delivery_service", success, duration, timestamp);
        }

        public void AddBattleLogInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("battle_log", success, duration, timestamp);
        }

        public void AddAllianceServiceInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("alliance_service", success, duration, timestamp);
        }

        public void AddChatMessageStorageServiceInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("chat_message_storage_service", success, duration, timestamp);
        }

        public void AddChatServiceInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("chat_service", success, duration, timestamp);
        }

        public void AddLiveOpsServiceInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("live_ops_service", success, duration, timestamp);
        }

        public void AddTutorialServiceInitialization(bool success, long duration, long timestamp)
        {
            this.SetClientServiceInitialization("tutorial_service", success, duration, timestamp);
        }

        /// <summary>
        /// Flattens all entries into one event. Besides the overall success flag, each entry adds
        /// three fields named after its key, such as gacha_service_success, gacha_service_duration
        /// and gacha_service_timestamp. With all 15 seeded services that makes 1 + 15 × 3 = 46
        /// fields.
        /// </summary>
        public void TrackClientServicesInitializationParallel(bool success)
        {
            // The overall success is the caller's flag and is not derived from the individual
            // entries.
            var extras = new Dictionary<string, object>() { { _successString, success } };

            // Iterates a copied list of the values. The table itself is left as is, so a later
            // call reports the same entries again.
            var entries = _clientServiceInitializationEntries.Values.ToList();
            foreach (var entry in entries)
            {
                // Keys cannot clash: each entry key is unique, and the suffixed names differ from
                // the bare success key, so Dictionary.Add does not throw.
                extras.Add(entry.Key+"_success", entry.Success);
                extras.Add(entry.Key+"_duration", entry.Duration);
                extras.Add(entry.Key+"_timestamp", entry.Timestamp);
            }

            // The event is sent each time this is called; nothing marks the table as already
            // reported.
            this.SendAnalyticsEvent(_eventClientServicesInitializationParallel, extras, false);
        }

        /// <summary>
        /// Mutable record of one service's start-up result. Key repeats the dictionary key so the
        /// flattening step needs only the values.
        /// </summary>
        private class ClientServiceInitializationEntry
        {
            public string Key;
            public bool Success;
            public long Duration;
            public long Timestamp;

            public ClientServiceInitializationEntry(string key, bool success, long duration, long timestamp)
            {
                this.Key = key;
                this.Success = success;
                this.Duration = duration;
                this.Timestamp = timestamp;
            }
        }

        /// <summary>
        /// server_call_description values for the server_call_series event, one for each timed
        /// backend call.
        /// </summary>
        private const string _authenticationV1LoginInternal = "authentication_v1_login_internal";

        private const string _authenticationV1Register = "authentication_v1_register";

        private const string _playerV1GetPlayer = "player_v1_getPlayer";

        private const string _servertimeGetServerTime = "servertime_getServerTime";

        private const string _modelListModels = "model_listModels";
        private const string _playermodelListPlayerModels = "playermodel_listPlayerModels";
        private const string _unauthenticatedLocalizationInfo = "unauthenticated_localization_info";

        /// <summary>
        /// Each Track...Request method reports one backend call's duration as server_call_series,
        /// and they differ only in server_call_description. The duration is the TimeSpan in whole
        /// milliseconds cast to int, so 1.2345 s gives 1234. identifier is passed through as
        /// server_call_id.
        /// </summary>
        public void TrackAuthenticationRegister(System.TimeSpan time, string identifier)
        {
            var extras = new Dictionary<string, object>()
                             {
                                 { _durationString, (int)time.TotalMilliseconds },
                                 { "server_call_description", _authenticationV1Register },
                                 {
                                     "server_call_id",
                                     identifier
                                 },
                             };
            this.SendAnalyticsEvent(_serverCallSeries, extras, false);
        }


        /// <summary>
        /// Same shape as the register timing, with the internal-login description.
        /// </summary>
        public void TrackAuthenticationInternalLogin(System.TimeSpan time, string identifier)
        {
            var extras = new Dictionary<string, object>()
                             {
                                 {
                                     _durationString,
                                     (int)time.TotalMilliseconds
                                 },
                                 {
                                     "server_call_description",
                                     _authenticationV1LoginInternal
                                 },
                                 {
                                     "server_call_id",
                                     identifier
                                 },
                             };
            this.SendAnalyticsEvent(_serverCallSeries, extras, false);
        }

        /// <summary>
        /// Timing of the unauthenticated localization info call, in the same shape as the other
        /// server-call events.
        /// </summary>
        public void TrackLocalizationConfig(System.TimeSpan time, string identifier)
        {
            var extras = new Dictionary<string, object>()
                             {
                                 {
                                     _durationString,
                                     (int)time.TotalMilliseconds
                                 },
                                 {
                                     "server_call_description",
                                     _unauthenticatedLocalizationInfo
                                 },
                                 {
                                     "server_call_id",
                                     identifier
                                 },
                             };
            this.SendAnalyticsEvent(_serverCallSeries, extras, false);
        }


        /// <summary>
        /// Timing of the model list call; only the description differs from its neighbours.
        /// </summary>
        public void TrackListModelsRequest(System.TimeSpan time, string identifier)
        {
            var extras = new Dictionary<string, object>()
                             {
                                 { _durationString, (int)time.TotalMilliseconds },
                                 { "server_call_description", _modelListModels },
                                 {
                                     "server_call_id",
                                     identifier
                                 },
                             };
            this.SendAnalyticsEvent(_serverCallSeries, extras, false);
        }


        /// <summary>
        /// Timing of the player model list call; only the description differs from its neighbours.
        /// </summary>
        public void TrackListPlayerModelsRequest(System.TimeSpan time, string identifier)
        {
            var extras = new Dictionary<string, object>()
                             {
                                 { _durationString, (int)time.TotalMilliseconds },
                                 { "server_call_description", _playermodelListPlayerModels },
                                 {
                                     "server_call_id",
                                     identifier
                                 },
                             };
            this.SendAnalyticsEvent(_serverCallSeries, extras, false);
        }


        /// <summary>
        /// Description for the start-step server call. It is declared next to its tracker instead
        /// of with the other descriptions.
        /// </summary>
        private const string _tutorialStartStep = "tutorial_startStep";

        /// <summary>
        /// Timing of the tutorial start-step call, reported as server_call_series.
        /// </summary>
        public void TrackStartTutorialStepRequest(System.TimeSpan time, string identifier)
        {
            var extras = new Dictionary<string, object>()
                             {
                                 {
                                     _durationString,
                                     (int)time.TotalMilliseconds
                                 },
                                 {
                                     "server_call_description",
                                     _tutorialStartStep
                                 },
                                 {
                                     "server_call_id",
                                     identifier
                                 },
                             };
            this.SendAnalyticsEvent(_serverCallSeries, extras, false);
        }

        /// <summary>
        /// Core builder for tutorial events, used by the substep and consent-step helpers below. It
        /// combines the step's timing with the tutorial content version and a snapshot of the
        /// player's balances. It sends the main flow event, or the contextual one when contextual
        /// is true.
        /// </summary>
        public void TrackCompleteTutorialEvent(
            string stepNumber,
            long duration,
            string stepName,
            long startTime,
            long endTime,
            int stepType,
            string stepDescription,
            bool contextual = false)
        {
            // Tutorial version from the static content manager.
            var ftueVersion = PepeStaticContentManager.Instance.GetManager<ITutorialContentManager>().TutorialVersion;

            // A null or empty version is reported as 0, so ftue_version always has a value.
            if (string.IsNullOrEmpty(ftueVersion))
            {
                ftueVersion = "0";
            }

            // Balances and level are read when the event is sent, not when the step finished.
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();

            var extras = new Dictionary<string, object>
                             {
                                 {
                                     "step",
                                     stepNumber
                                 },
                                 {
                                     _durationString,
                                     duration
                                 },
                                 {
                                     "step_name",
                                     stepName
                                 },
                                 {
                                     "ts_start",
                                     startTime
                                 },
                                 {
                                     "ts_end",
                                     endTime
                                 },
                                 {
                                     "type",
                                     stepType
                                 },
                                 {
                                     "step_description",
                                     stepDescription
                                 },
                                 {
                                     "user_id",
                                     AccountSystem.Instance.Owner
                                 },
                                 {
                                     "character_stats_sum",
                                     null
                                 },
                                 {
                                     "eticket_balance",
                                     null
                                 },
                                 {
                                     "gems_balance",
                                     inventory.Currency.Gem
                                 },
                                 {
                                     "gold_balance",
                                     inventory.Currency.Gold
                                 },
                                 {
                                     "player_level",
                                     inventory.PlayerExperience.Level
                                 },
                                 {
                                     "player_name",
                                     AccountSystem.Instance.Name
                                 },
                                 {
                                     "pticket_balance",
                                     inventory.Token.GoldenTickets
                                 },
                                 {
                                     "ticket_balance",
                                     inventory.Token.Tickets
                                 },
                                 {
                                     "ftue_version",
                                     ftueVersion
                                 }
                             };

            // contextual selects fte_flow_contextual; otherwise the event is sys.fte_flow.
            var eventName = contextual ? _contextualTutorialFlow : _tutorialFlow;

            this.SendAnalyticsEvent(eventName, extras, false);
        }

        /// <summary>
        /// Reports one substep of a tutorial step. The first substep starts at the step's
        /// BeginTime, and each later one starts where the previous one ended. Each substep ends at
        /// its own entry in stepData.EndTimes, so substepIndex must be below EndTimes.Count.
        /// </summary>
        public void TrackCompleteTutorialSubstep( PlayerItemTutorialStep step, TutorialStepData stepData, int substepIndex )
        {
            // Example: with EndTimes [100, 250, 400] and substepIndex 2, the substep runs from 250
            // to 400, so the duration is 150.
            var substepBeginTimeStamp = ( substepIndex == 0 ) ? step.BeginTime : stepData.EndTimes[ substepIndex - 1 ];
            var gameItem = step.GetGameItem< GITutorialStep >();
            // The step number is the game item key, a dot, and the one-based substep index padded
            // to two digits: key 7 with substepIndex 2 gives 7.03.
            var stepNumber = gameItem.Key + "." + ( substepIndex + 1 ).ToString( "00" );
            // The name gets an _n suffix only when the step has more than one end time, so a
            // single-substep step keeps its plain name. Steps of type Contextual go to the
            // contextual event.
            this.TrackCompleteTutorialEvent(
                stepNumber,
                stepData.EndTimes[ substepIndex ] - substepBeginTimeStamp,
                gameItem.Name + ( stepData.EndTimes.Count > 1 ? "_" + ( substepIndex + 1 ) : string.Empty ),
                substepBeginTimeStamp,
                stepData.EndTimes[ substepIndex ],
                (int) gameItem.StepType,
                gameItem.Description, 
                gameItem.StepType == ETutorialStepType.Contextual);
        }

        /// <summary>
        /// Reports the consent prompt being shown as substep .01.01 of this step. The duration is
        /// endTime minus startTime.
        /// </summary>
        public void TrackBeginTutorialCookieStep(PlayerItemTutorialStep step, long startTime, long endTime)
        {
            var gameItem = step.GetGameItem<GITutorialStep>();
            // Fixed step number shared with TrackCompleteTutorialCookieStep; only step_name tells
            // the two events apart.
            var stepNumber = gameItem.Key + ".01.01";
            this.TrackCompleteTutorialEvent(
                stepNumber,
                endTime - startTime,
                "gdpr_consent_shown",
                startTime,
                endTime,
                (int)gameItem.StepType,
                gameItem.Description, 
                gameItem.StepType == ETutorialStepType.Contextual);
        }

        /// <summary>
        /// Reports consent being given, with the same step number as the shown event and step_name
        /// gdpr_consent_given.
        /// </summary>
        public void TrackCompleteTutorialCookieStep(PlayerItemTutorialStep step, long startTime, long endTime)
        {
            var gameItem = step.GetGameItem<GITutorialStep>();
            var stepNumber = gameItem.Key + ".01.01";
            this.TrackCompleteTutorialEvent(
                stepNumber,
                endTime - startTime,
                "gdpr_consent_given",
                startTime,
                endTime,
                (int)gameItem.StepType,
                gameItem.Description, 
                gameItem.StepType == ETutorialStepType.Contextual);
        }

        /// <summary>
        /// Description for the complete-step server call, declared beside its tracker.
        /// </summary>
        private const string _tutorialCompleteStep = "tutorial_completeStep";

        /// <summary>
        /// Timing of the tutorial complete-step call, reported as server_call_series.
        /// </summary>
        public void TrackCompleteTutorialStepRequest(System.TimeSpan time, string identifier)
        {
            var extras = new Dictionary<string, object>()
                             {
                                 {
                                     _durationString,
                                     (int)time.TotalMilliseconds
                                 },
                                 {
                                     "server_call_description",
                                     _tutorialCompleteStep
                                 },
                                 {
                                     "server_call_id",
                                     identifier
                                 },
                             };
            this.SendAnalyticsEvent(_serverCallSeries, extras, false);
        }

        /// <summary>
        /// Timing of the get-player call, reported as server_call_series.
        /// </summary>
        public void TrackGetPlayerRequest(System.TimeSpan time, string identifier)
        {
            var extras = new Dictionary<string, object>()
                             {
                                 {
                                     _durationString,
                                     (int)time.TotalMilliseconds
                                 },
                                 {
                                     "server_call_description",
                                     _playerV1GetPlayer
                                 },
                                 {
                                     "server_call_id",
                                     identifier
                                 },
                             };
            this.SendAnalyticsEvent(_serverCallSeries, extras, false);
        }

        /// <summary>
        /// Timing of the server time call, reported as server_call_series.
        /// </summary>
        public void TrackGetServerTimeRequest(System.TimeSpan time, string identifier)
        {
            var extras = new Dictionary<string, object>()
                             {
                                 {
                                     _durationString,
                                     (int)time.TotalMilliseconds
                                 },
                                 {
                                     "server_call_description",
                                     _servertimeGetServerTime
                                 },
                                 {
                                     "server_call_id",
                                     identifier
                                 },
                             };
            this.SendAnalyticsEvent(_serverCallSeries, extras, false);
        }

        private bool _missionActionDrawCallCompleted;
        private bool _schedulePeriodicRewardCallCompleted;
        private bool _cleanupCallCompleted;

        private bool _verifyTrackServerInitCallsOnce;

        /// <summary>
        /// Start of a queued bundle download: total size, initial file count, bundle type and the
        /// current online bundle content version.
        /// </summary>
        public void TrackStartContentDownload(AssetBundleQueue assetBundleQueue)
        {
            var extras = new Dictionary<string, object>
                             {
                                 {
                                     "size",
                                     assetBundleQueue.TotalDownloadSize
                                 },
                                 {
                                     "files",
                                     assetBundleQueue.InitialCount
                                 },
                                 {
                                     "type",
                                     assetBundleQueue.BundleType
                                 },
                                 {
                                     "bundle_version",
                                     PepeStaticContentManager.Instance.GetManager<OnlineBundleContentManager>()
                                         .ContentVersion
                                 }
                             };

            this.SendAnalyticsEvent(_eventStartContentDownload, extras, false);
        }
        /// <summary>
        /// End of a queued download. It repeats the start fields and adds the bytes and files
        /// actually downloaded, so a partial download shows smaller values than size and files.
        /// total_time is the queue's EndTime minus StartTime, in the queue's own units.
        /// </summary>
        public void TrackEndContentDownload(AssetBundleQueue assetBundleQueue)
        {
            var extras = new Dictionary<string, object>
                             {
                                 {
                                     "size",
                                     assetBundleQueue.TotalDownloadSize
                                 },
                                 {
                                     "files",
                                     assetBundleQueue.InitialCount
                                 },
                                 {
                                     "type",
                                     assetBundleQueue.BundleType
                                 },
                                 {
                                     "bundle_version",
                                     PepeStaticContentManager.Instance.GetManager<OnlineBundleContentManager>()
                                         .ContentVersion
                                 },
                                 {
                                     "size_downlodaded",
                                     assetBundleQueue.CurrentDownloadedSize
                                 },
                                 {
                                     "files_downlodaded",
                                     assetBundleQueue.DownloadedCount
                                 },
                                 {
                                     "total_time",
                                     assetBundleQueue.EndTime - assetBundleQueue.StartTime
                                 },
                             };

            this.SendAnalyticsEvent(_eventEndContentDownload, extras, false);
        }

        /// <summary>
        /// Start of a single bundle download that the player waits on. original_type is the entry's
        /// status as text, and bundle_name is its local path.
        /// </summary>
        public void TrackStartBlockingContentDownload(BundleEntry bundleEntry)
        {
            var isFtue = false;
            // is_ftue is true only when a TutorialFacade is registered and the on-rails tutorial
            // is not completed. HasInstance is checked first, so nothing is resolved before the
            // facade exists, and in that case the flag stays false.
            if (ServiceFactory.Instance.HasInstance<TutorialFacade>())
            {
                isFtue = !ServiceFactory.Instance.Resolve<TutorialFacade>().OnRailsTutorialCompleted;
            }
            
            var extras = new Dictionary<string, object>
                             {
                                 {
                                     "size",
                                     bundleEntry.Size
                                 },
                                 {
                                     "bundle_name",
                                     bundleEntry.LocalPath
                                 },
                                 {
                                     "bundle_version",
                                     PepeStaticContentManager.Instance.GetManager<OnlineBundleContentManager>()
                                         .ContentVersion
                                 },
                                 {
                                     "original_type",
                                     bundleEntry.Status.ToString()
                                 },
                                 {
                                     "is_ftue",
                                     isFtue
                                 }
                             };

            this.SendAnalyticsEvent(_eventStartBlockingContentDownload, extras, false);
        }

        /// <summary>
        /// End of a blocking download. size_downlodaded comes from the web request's
        /// downloadedBytes, not from the bundle entry, so request must not be null. total_time
        /// comes from the entry's start and end times.
        /// </summary>
        public void TrackEndBlockingContentDownload(BundleEntry bundleEntry, UnityWebRequest request)
        {
            var isFtue = false;
            if (ServiceFactory.Instance.HasInstance<TutorialFacade>())
            {
                isFtue = !ServiceFactory.Instance.Resolve<TutorialFacade>().OnRailsTutorialCompleted;
            }
            
            var extras = new Dictionary<string, object>
                             {
                                 {
                                     "size",
                                     bundleEntry.Size
                                 },
                                 {
                                     "bundle_name",
                                     bundleEntry.LocalPath
                                 },
                                 {
                                     "bundle_version",
                                     PepeStaticContentManager.Instance.GetManager<OnlineBundleContentManager>()
                                         .ContentVersion
                                 },
                                 {
                                     "original_type",
                                     bundleEntry.Status.ToString()
                                 },
                                 {
                                     "is_ftue",
                                     isFtue
                                 },
                                 {
                                     "size_downlodaded",
                                     request.downloadedBytes
                                 },
                                 {
                                     "total_time",
                                     bundleEntry.EndTime - bundleEntry.StartTime
                                 },
                             };

            this.SendAnalyticsEvent(_eventEndBlockingContentDownload, extras, false);
        }

        /// <summary>
        /// Start or end of a PvE battle. The event name is the action value itself, prank_start or
        /// prank_end. PvE and PvP therefore share event names and are told apart by game_mode.
        /// </summary>
        public void TrackPveEvent(PrankAnalyticsEvent prankEvent, StageInfo stageInfo, bool victory, bool istutorialBattle)
        {
            // Any value other than PrankStart counts as the end.
            var actionValue = prankEvent == PrankAnalyticsEvent.PrankStart ? "prank_start" : "prank_end";

            var extras = new Dictionary<string, object>()
                             {
                                 { "action", actionValue },
                                 { "game_mode", "pve" },
                                 { "is_ftue", istutorialBattle }
                             };

            // Stage and act fields are added only when stageInfo is present. A null stageInfo
            // still sends the event with the base fields.
            if (stageInfo != null)
            {
                extras.Add("stage_id", stageInfo.StageId);
                extras.Add("stage_name", stageInfo.GameItem.Name);
                extras.Add("act_id", stageInfo.Act.ActId);
                extras.Add("act_name", stageInfo.Act.GameItem.Name);
            }

            // victory is sent only on PrankEnd; on PrankStart the argument is ignored.
            if (prankEvent == PrankAnalyticsEvent.PrankEnd)
            {
                extras.Add("victory", victory);
            }

            // Sent with the action string as the event name, not one of the constants above.
            this.SendAnalyticsEvent(actionValue, extras, false);
        }

        /// <summary>
        /// PvP counterpart of TrackPveEvent, with the same action and victory rules and no stage
        /// fields.
        /// </summary>
        public void TrackPvpEvent(PrankAnalyticsEvent prankEvent, bool isRevenge, bool victory, bool istutorialBattle)
        {
            var actionValue = prankEvent == PrankAnalyticsEvent.PrankStart ? "prank_start" : "prank_end";

            var extras = new Dictionary<string, object>()
                                {
                                    { "action", actionValue },
                                    { "game_mode", "pvp" },
                                    { "is_ftue", istutorialBattle }
                                };

            if (prankEvent == PrankAnalyticsEvent.PrankEnd)
            {
                extras.Add("victory", victory);
            }

            this.SendAnalyticsEvent(actionValue, extras, false);
        }
        #endregion

        #endregion

        #region Internal Helpers

        /// <summary>
        /// Single exit point for every event. The platform tracker always receives the event. Unity
        /// Analytics gets a copy only when unityAnalytics is true, and every call in this class
        /// passes false.
        /// </summary>
        private void SendAnalyticsEvent( string eventName, Dictionary< string, object > extras, bool unityAnalytics = false )
        {
            // The third argument to TrackCustomEvent is always false, whatever unityAnalytics is.
            CymetecPlatform.Instance.TrackCustomEvent( eventName, extras, false );
            // The copy sent to Unity Analytics uses the same name and extras dictionary as the
            // platform event.
            if( unityAnalytics )
                UnityEngine.Analytics.Analytics.CustomEvent( eventName, extras );
        }
        #endregion
    }
}
