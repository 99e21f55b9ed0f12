/*
 * Recovers from expired or rejected login tokens. CanHandle accepts status 401, or status 299 with
 * one of three token-related custom error types. Handle suspends the platform facade and asks the
 * account system to refresh the token. A coroutine then polls the account state every frame until
 * it settles.
 */
using System.Collections;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine;
using Branevia.Util;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Handler;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.error;
using Thrift.Protocol;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class TokenTimeoutHandler : IErrorHandler
    {
        #region Methods

        public bool CanHandle(ErrorResponse error)
        {
            if (error.Code == 401)
            {
                return true;
            }
            // The custom error is read only for code 299, so other codes need not carry one.
            if (error.Code == 299
                    && (error.customError.Type == TECustomErrorType.PEPE_TOKEN_EXPIRE
                    || error.customError.Type == TECustomErrorType.PEPE_TOKEN_MANUAL_REFRESH
                    || error.customError.Type == TECustomErrorType.PEPE_LOGIN_AGAIN))
            {
                return true;
            }
            return false;
        }

        public void Handle<TR, TE>(ErrorResponse error, Request<TR, TE> request) where TR : TBase where TE : ErrorResponse
        {
            PepePlatformFacade.Instance().Suspend();
            AccountSystem.Instance.RefreshToken();
            EventProxy.StartCoroutine(WaitForLogin(error, request));
        }

        private IEnumerator WaitForLogin<TR, TE>(ErrorResponse error, Request<TR, TE> request) where TR : TBase where TE : ErrorResponse
        {
            while (true)
            {
                var currentState = AccountSystem.Instance.State;

                if (currentState == EAccountState.Connected)
                {
                    // The request is put at the front of the queue before Resume, so it is retried
                    // ahead of anything else waiting.
                    PepePlatformFacade.Instance().AddToTopOfQueue(request);
                    PepePlatformFacade.Instance().Resume();
                    yield break;
                }

                if (currentState == EAccountState.LoginFailed)
                {
                    // Resume runs before the callback, so the callback runs with the facade
                    // active. The cast requires the error to be an instance of TE.
                    PepePlatformFacade.Instance().Resume();
                    request.OnErrorCallback((TE)error);
                    yield break;
                }

                // Any other state keeps polling on the next frame, with no timeout.
                yield return null;
            }
        }

        #endregion
    }
}
