/*
 * Loading step that logs the account in and retries with Fibonacci backoff until the account
 * system reaches the Connected state. Each frame it shows the no-internet popup when offline, and
 * after a failed login it waits for the backoff's current waiting time before acting again. Once
 * the attempt count reaches three, the connection failure step runs instead of another login.
 * After connecting, the account owner is set as the profile user id.
 */
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine;
using Frictionless;
using System.Collections;
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
    public class LoadAccount : BaseLoadingStep
    {
        private readonly IFibonacciBackoff _fibonacciBackoff;
        private readonly ILoadingStep _connectionFailureManager;
        private readonly ITime _time;

        public LoadAccount(IMessageRouter messageRouter, IFibonacciBackoff fibonacciBackoff, ILoadingStep connectionFailureManager, ITime time) : base(messageRouter)
        {
            this._fibonacciBackoff = fibonacciBackoff;
            this._connectionFailureManager = connectionFailureManager;
            this._time = time;
        }


        protected override IEnumerator StartStep()
        {
            // Start of the current waiting window; reset after every retry or failure step.
            float startTime = _time.realtimeSinceStartup;
            AccountSystem.Instance.Login();

            // show popup while there is no internet connection
            var connectionStatus = ServiceFactory.Instance.Resolve<ConnectionStatus>();

            // if we're not connected, start waiting
            while (AccountSystem.Instance.State != EAccountState.Connected)
            {
                if (!connectionStatus.HasConnection)
                {
                    yield return connectionStatus.ShowNoInternetPopup();
                }

                yield return null;

                if (AccountSystem.Instance.State == EAccountState.LoginFailed || AccountSystem.Instance.State == EAccountState.SocialLoginFailed)
                {
                    // run Login() again once the backoff waiting time has passed
                    if (_time.realtimeSinceStartup - startTime >= _fibonacciBackoff.CurrentWaitingTime)
                    {
                        _fibonacciBackoff.IncrementWaitingTime();

                        // With three or more attempts counted, control passes to the connection
                        // failure step and waits for it; below that, Login is simply called again.
                        if (_fibonacciBackoff.AttemptCount >= 3)
                        {
                            yield return _connectionFailureManager.Start();
                        }
                        else
                        {
                            AccountSystem.Instance.Login();
                        }

                        // Restarts the window so the next retry waits the updated backoff time
                        // measured from now.
                        startTime = _time.realtimeSinceStartup;
                    }
                }
            }
            Cymetec.CymetecPlatform.Instance.SetProfileUserId(AccountSystem.Instance.Owner, true);
        }
    }
}
