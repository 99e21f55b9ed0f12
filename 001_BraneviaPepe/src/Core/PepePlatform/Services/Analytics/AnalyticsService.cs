/*
 * Registers the platform device token with the server after a connection is established. The
 * constructor subscribes to ConnectionEstablished messages and to the per-frame update. A
 * connection moves the state to WaitingToken, and each update then polls CymetecPlatform for a
 * non-empty token, sending a RegisterTitanDeviceToken request once one appears. Success moves the
 * state to TokenSet; failure moves it back to WaitingToken. Dispose removes both subscriptions.
 */
using Branevia.Messaging;
using Pepe.Client.Services;
using Pepe.Client.Services.Service.Analytics;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Titan;
using UnityEngine;
using Cymetec;
using Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine.Login.Messages;
using Branevia.Util;

namespace Branevia.Pepe.Core.PepePlatform.Services.Analytics
{
    public class AnalyticsService : System.IDisposable
    {
        private enum AnalyticsServiceState
        {
            Disconnected,
            WaitingToken,
            SettingToken,
            TokenSet
        }

        private AnalyticsServiceState _analyticsServiceState;

        public AnalyticsService()
        {
            MessageRouter.AddListener<ConnectionEstablished>(ConnectionHandler);
            EventProxy.OnUpdate.AddListener(UpdateAnalytics);
            _analyticsServiceState = AnalyticsServiceState.Disconnected;
        }

        private void ConnectionHandler(ConnectionEstablished accountConnectionEstablished)
        {
            // This sets WaitingToken from any state, including TokenSet, so every new connection
            // registers the token again.
            _analyticsServiceState = AnalyticsServiceState.WaitingToken;
        }

        void UpdateAnalytics()
        {
            // Only WaitingToken polls. Disconnected waits for a connection, SettingToken has a
            // request in flight, and TokenSet is finished.
            if (_analyticsServiceState != AnalyticsServiceState.WaitingToken)
            {
                return;
            }
            var deviceToken = CymetecPlatform.Instance.DeviceToken;

            if (!string.IsNullOrEmpty(deviceToken))
            {
                UpdateTitanToken();
            }
        }

        private void UpdateTitanToken()
        {
            string deviceToken = CymetecPlatform.Instance.DeviceToken;
            // The state is switched before sending so that later frames skip polling and cannot
            // issue a duplicate request while this one is pending.
            _analyticsServiceState = AnalyticsServiceState.SettingToken;

            PepePlatformFacade.Instance().
                MakeRequest(new RegisterTitanDeviceToken(
                    new TRegisterTitanTokenRequest() { DeviceToken = deviceToken },
                    response =>
                    {
                        _analyticsServiceState = AnalyticsServiceState.TokenSet;
                        CymetecPlatform.Instance.LeaveErrorReportingBreadcrumb(string.Format("Titan device token successfuly sent to server. TitanDeviceToken: {0}", deviceToken));
                    },
                    error =>
                    {
                        // Returning to WaitingToken means the next frame with a non-empty token
                        // sends the request again, so failures retry every frame.
                        _analyticsServiceState = AnalyticsServiceState.WaitingToken;
                        Debug.LogErrorFormat("Failed to register Titan device token. Error: {0}, CustomError: {1}", error.Code, error.customError);
                    }));
        }

        public void Dispose()
        {
            MessageRouter.RemoveListener<ConnectionEstablished>(ConnectionHandler);
            EventProxy.OnUpdate.RemoveListener(UpdateAnalytics);
        }
    }
}
