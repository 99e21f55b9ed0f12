/*
 * Forwards client diagnostics and store activity to the Cymetec platform as custom events. Two
 * feeds arrive automatically while an instance exists. ErrorNotificationMessage events from
 * MessageRouter become client_crash events, and Unity log messages of type Exception, Assert or
 * Error become client_error events. Callers can also track app open, startup completion, crashes
 * built from service errors, and store actions stamped with milliseconds since the Unix epoch.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Pepe.Client.Services.Service.Authentication;
using Pepe.Client.Services.Transport.Authentication.V2;
using Cymetec;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public class AnalyticsFacade
    {
        /// <summary>
        /// Event names passed as the first argument to TrackCustomEvent.
        /// </summary>
        private const string _eventClientCrash = "client_crash";
        private const string _eventClientError = "client_error";
        private const string _storeEvent = "store";

        /// <summary>
        /// Constructor.
        /// </summary>
	    public AnalyticsFacade ()
	    {

	        // Both subscriptions start here, so error and log tracking only run while an instance
	        // is alive; the finalizer removes both.
	        MessageRouter.AddListener<ErrorNotificationMessage>(ErrorHandler);
            Application.logMessageReceived += HandleLog;
        }

	    ~AnalyticsFacade()
	    {
            MessageRouter.RemoveListener<ErrorNotificationMessage>(ErrorHandler);
            Application.logMessageReceived -= HandleLog;
        }

	    public void TrackAppOpen()
	    {
	        CymetecPlatform.Instance.TrackAppOpen();
	    }

        public void TrackStartupComplete()
	    {
	        CymetecPlatform.Instance.StartupComplete();
	    }

        /// <summary>
        /// The service error is turned into a warning-level notification with an empty message, so
        /// the crash report carries only its service and code.
        /// </summary>
        public void TrackClientCrash(EClientCrashErrorType clientCrashErrorType, BaseServiceError error)
        {
            // This creates a new error notification message from the service error.
            var message = new ErrorNotificationMessage()
            {
                Severity = EErrorSeverity.Warning,
                Behaviour = EErrorBehaviour.LogWarning,
                Code = error.ErrorCode,
                Message = string.Empty,
                Service = error.Service,
            };
            
            CymetecPlatform.Instance.TrackCustomEvent(_eventClientCrash, GetClientCrashExtras(clientCrashErrorType, message));
        }

        public void TrackClientCrash(EClientCrashErrorType clientCrashErrorType, ErrorNotificationMessage error)
        {
            CymetecPlatform.Instance.TrackCustomEvent(_eventClientCrash, GetClientCrashExtras(clientCrashErrorType, error));
        }

        private Dictionary<string, object> GetClientCrashExtras(EClientCrashErrorType clientCrashErrorType, ErrorNotificationMessage error)
        {
            string eventReportError = string.Empty;
            // Maps the crash type to the reported error_type, and any value outside the three
            // cases leaves it empty.
            switch (clientCrashErrorType)
            {
                case EClientCrashErrorType.InternetError:
                    eventReportError = "internet_error";
                    break;

                case EClientCrashErrorType.UnhandledException:
                    eventReportError = "unhandled_exception";
                    break;

                case EClientCrashErrorType.ServiceError:
                    eventReportError = "service_error";
                    break;
            }

            // For example, service Shop with code 42 and an empty message gives a description
            // ending in Subservice: Shop Error: 42 Msg: with nothing after it.
            var reportErrorMsg = String.Format("ClientServices: subservice has reported an error\nSubservice: {0} Error: {1} Msg: {2}",
                                                            error.Service, error.Code, error.Message);

            var clientCrashExtras = new Dictionary<string, object>
            {
                {"error_type", eventReportError},
                {"error_description", reportErrorMsg}
            };

            return clientCrashExtras;
        }

        private void ErrorHandler(ErrorNotificationMessage error)
        {
            // Only the NetworkError behaviour counts as an internet error, and every other
            // behaviour, warnings included, is reported as a service error.
            if (error.Behaviour == EErrorBehaviour.NetworkError)
            {
                TrackClientCrash(EClientCrashErrorType.InternetError, error);
            }
            else
            {
                TrackClientCrash(EClientCrashErrorType.ServiceError, error);
            }
        }

        private Dictionary<string, object> GetClientErrorExtras(String logString, String stackTrace,
            LogType logType)
        {

            // is_kill is true only for LogType.Exception. Each report gets a fresh Guid as
            // incident_id, so repeated identical logs stay distinct.
            var clientCrashExtras = new Dictionary<string, object>
            {
                {"exception", logString},
                {"is_kill", logType == LogType.Exception},
                {"signal", string.Empty},
                {"stacktrace", stackTrace},
                {"incident_id", Guid.NewGuid()}
            };

            return clientCrashExtras;
        }

        private bool CanHandle(LogType logType)
        {
            // Warnings and plain log messages are ignored; only exceptions, asserts and errors are
            // tracked.
            return (logType == LogType.Exception
            || logType == LogType.Assert
            || logType == LogType.Error);
        }

        private void HandleLog(String logString, String stackTrace, LogType logType)
        {
            if (CanHandle(logType))
            {
                CymetecPlatform.Instance.TrackCustomEvent(_eventClientError, GetClientErrorExtras(logString, stackTrace, logType));
            }
        }

        public void TrackStoreEvent(string action, string storeVersion, string userId, string transactionId = "")
        {
            // Whole milliseconds since the Unix epoch, with the fraction truncated; for example,
            // 2.5 seconds past the epoch gives 2500.
            var epochTime = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            var data = new Dictionary<string, object>
            {
                {"action", action},
                {"store_version_id", storeVersion},
                {"user_id", userId},
                {"transaction_id", transactionId},
                {"time", epochTime}
            };

            CymetecPlatform.Instance.TrackCustomEvent(_storeEvent, data);
        }

        #region store

        /// <summary>
        /// These are compile-time constants, so their values are copied into calling code at build
        /// time, and changing one requires rebuilding those callers.
        /// </summary>
        public const string ShopOpen = "open_shop";
	    public const string ShopBuildings = "buildings";
	    public const string ShopCrates = "crates";
	    public const string ShopGems = "gems";
	    public const string ShopGold = "gold";
	    public const string ShopTickets = "tickets";
        public const string ShopClickBuy = "click_buy";
	    public const string ShopNotEnoughResources = "not_enough_resources";

        public const string TransactionSuccess = "transaction_success";
        public const string ConversionSuccess = "conversion_success";
        public const string TransactionFail = "transaction_fail";
        public const string ConversionFail = "conversion_fail";

        public const string ShopClickFindResource = "find_resource";
        public const string ShopClickUpgrade = "upgrade_building";

	    public const string ShopBuildingsChangeRegion = "building_change_region";
	    public const string ShopConfirmPlaceBuilding = "confirm_place_building";
	    public const string ShopCancelPlaceBuilding = "cancel_place_building";

        #endregion
    }
}
