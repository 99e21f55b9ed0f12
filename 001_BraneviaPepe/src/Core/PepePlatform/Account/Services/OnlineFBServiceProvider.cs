/*
 * Handles social login requests through two entry points: AutoConnectToFB forwards to AutoLogin
 * and ConnectToFB forwards to ManualLogin. Both share one busy flag, so a request made while
 * another is in progress is rejected with a BusySocialProvider account error, which is stored as
 * the last error and passed to the failure callback. Reset clears both the flag and the stored
 * error, and DisconnectFromFB clears only the flag. Initialize marks the provider Ready at once,
 * and GetSocialData returns an empty SocialData with false.
 */
using UnityEngine;
using System;


using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;


namespace Branevia.Pepe.Core.PepePlatform.Account.Services
{
    public class OnlineFBServiceProvider : IFBServiceProvider
    {
        /// <summary>
        /// Set when a login request starts; while it is set, AutoLogin and ManualLogin fail
        /// straight away. Reset, DisconnectFromFB and OnInitComplete clear it.
        /// </summary>
        bool _isBusy;
        /// <summary>
        /// Error stored by the most recent rejected login request; Reset sets it back to null.
        /// </summary>
        BaseServiceError _lastError = null;

        public OnlineFBServiceProvider(ClientServices pParent)
            : base(pParent)
        {

        }

        private void EmptyOnHideUnity(bool isGameShown)
        {

        }

        public override void Initialize()
        {
            Status = EStatus.Ready;
        }

        public override void AfterInitialize()
        {
        }

        /// <summary>
        /// Reports the code of the error stored by the last rejected login request.
        /// </summary>
        public override int GetLastError()
        {
            return _lastError.ErrorCode;
        }

        public override void Reset()
        {
            _lastError = null;
            _isBusy = false;
        }

        void OnInitComplete(Action<SocialData> successDelegate, Action<BaseServiceError> failureDelegate)
        {
            _isBusy = false;
        }

        void OnInitForceManual(Action<SocialData> onSocialLoaded, Action<BaseServiceError> onSocialFailed)
        {
        }

        /// <summary>
        /// A request made while busy goes to the failure callback and returns without changing
        /// state; any other request marks the provider busy.
        /// </summary>
        void AutoLogin(Action<SocialData> onSocialLoaded, Action<BaseServiceError> onSocialFailed)
        {
            if (_isBusy)
            {
                _lastError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, EClientErrorType.BusySocialProvider);
                onSocialFailed(_lastError);
                return;
            }

            _isBusy = true;
        }

        /// <summary>
        /// Same check as AutoLogin on the same flag, so an automatic login and a manual login
        /// cannot overlap.
        /// </summary>
        void ManualLogin(Action<SocialData> onSocialLoaded, Action<BaseServiceError> onSocialFailed)
        {
            if (_isBusy)
            {
                _lastError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, EClientErrorType.BusySocialProvider);
                onSocialFailed(_lastError);
                return;
            }

            _isBusy = true;
        }

        public override void AutoConnectToFB(Action<SocialData> onSucceedCallback, Action<BaseServiceError> onFailedCallback)
        {
            AutoLogin(onSucceedCallback, onFailedCallback);
        }

        public override void ConnectToFB(Action<SocialData> onSucceedCallback, Action<BaseServiceError> onFailedCallback)
        {
            ManualLogin(onSucceedCallback, onFailedCallback);
        }

        public override bool GetSocialData(out SocialData data)
        {
            // The out parameter has to be assigned, so a default SocialData goes with the false
            // result.
            data = new SocialData();

            return false;
        }

        public override void DisconnectFromFB()
        {
            _isBusy = false;
        }
    }
}
