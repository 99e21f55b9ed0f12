/*
 * Runs the startup login as a state machine. InitializeNextStep stores the new state and runs its
 * step, and each asynchronous service callback calls InitializeNextStep again with the following
 * state. Init starts at GetInternalData, which reads the login kept by the internal provider. If
 * that read succeeds, the worker logs in with it; if not, it fetches the cloud login, saves it
 * internally and logs in, and when the cloud has none it registers a new user, saves it and logs
 * in. The states that begin at GetSocialLogin compare the login bound to _socialData with the
 * internal one, and they wait at RaiseConflict until the caller passes a choice to
 * SoveConflictWith. The result reaches the caller only through OnInitializeSuccess or
 * OnInitializeFailure.
 */
using System;
using UnityEngine;

using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Account.Services;

namespace Branevia.Pepe.Core.PepePlatform.Account.Workers
{
    /// <summary>
    /// Worker class that handles the initialization of the account services while also handling login
    /// conflicts.
    /// </summary>
    public class AccountInitializeWorker
    {
        /// <summary>
        /// Each value names one step that InitializeNextStep runs; UnexpectedError also handles any
        /// value that has no case of its own.
        /// </summary>
        private enum EInitializationInternalState
        {
            GetInternalData = 0,

            GetSocialData = 1,
            GetSocialLogin = 2,

            TestConflict = 3,

            RaiseConflict = 4,
            SolveConflict = 5,

            TrySaveInternalFromSocial = 6,

            TrySocialLogin = 7,

            TryInternalLogin = 8,

            GetCloudLogin = 9,
            TrySaveInternalFromCloud = 10,

            TryCloudLogin = 11,

            RegisterNewUser = 12,
            SaveInternalNewUser = 13,
            LoginWithNewUser = 14,

            LoginSucceeded = 15,


            UnexpectedError = 16
        }

        /// <summary>
        /// Current step; it stays at RaiseConflict while the caller decides a conflict, and
        /// IsInConflict reads it.
        /// </summary>
        EInitializationInternalState _initializationState;

        /// <summary>
        /// Login returned by RegisterNewLogin; it is saved with the internal provider and then used
        /// to log in.
        /// </summary>
        LoginData _newUser = new LoginData();
        /// <summary>
        /// Login read from the cloud provider, fetched only when no internal login could be read.
        /// </summary>
        LoginData _cloudLoginData = new LoginData();

        /// <summary>
        /// Login read from the internal provider; it is meaningful only while _failedInternal is
        /// false.
        /// </summary>
        LoginData _internalLoginData = new LoginData();
        /// <summary>
        /// Login that the account service has bound to _socialData; TestConflict compares it with
        /// _internalLoginData.
        /// </summary>
        LoginData _socialLoginData = new LoginData();

        /// <summary>
        /// Login passed to OnInitializeSuccess; SoveConflictWith also stores the caller's choice
        /// here.
        /// </summary>
        LoginData _finalLoginData = new LoginData();

        /// <summary>
        /// Social account whose bound login GetSocialLogin requests from the account service.
        /// </summary>
        SocialData _socialData = new SocialData();

        /// <summary>
        /// True when reading the internal login failed. It sends TryInternalLogin to the cloud path
        /// and makes TestConflict adopt the social login without a conflict.
        /// </summary>
        bool _failedInternal = false;

        /// <summary>
        /// Each handler is optional; the helpers check for null before invoking, so a result for an
        /// unset handler is dropped.
        /// </summary>
        public Action<LoginData> OnInitializeSuccess;
        public Action<BaseServiceError> OnInitializeFailure;
        /// <summary>
        /// Receives the internal login first and the social login second; the flow then waits for
        /// SoveConflictWith.
        /// </summary>
        public Action<LoginData, LoginData> OnConflict;
        public Action OnConflictSolved;

        public AccountInitializeWorker()
        {

        }

        void FinishInitializeWithFailure(BaseServiceError failure)
        {
            if (OnInitializeFailure != null)
                OnInitializeFailure(failure);
        }

        void FinishInitializeWithSuccess()
        {
            if (OnInitializeSuccess != null)
                OnInitializeSuccess(_finalLoginData);
        }

        /// <summary>
        /// Clears only the internal and social results and the failure flag; the cloud, new-user
        /// and final logins and the current state stay as they are.
        /// </summary>
        public void Reset()
        {
            _failedInternal = false;
            _internalLoginData = default(LoginData);
            _socialLoginData = default(LoginData);
        }

        /// <summary>
        /// Starts the flow; results arrive later through the events. If the services call back
        /// synchronously, the whole chain runs inside this call, one nested InitializeNextStep per
        /// step.
        /// </summary>
        public void Init()
        {
            InitializeNextStep(EInitializationInternalState.GetInternalData);
        }

        /// <summary>
        /// Passes straight to the account service and leaves the state machine alone.
        /// </summary>
        public void Refresh(LoginData account, Action onRefreshSuccess, Action<BaseServiceError> onRefreshFailure)
        {
            AccountServiceFactory.Instance.GetAccountService().Refresh(account, onRefreshSuccess, onRefreshFailure);
        }

        void SendConflictMessage(LoginData internalLogin, LoginData socialLogin)
        {
            if (OnConflict != null)
                OnConflict(internalLogin, socialLogin);
        }

        void SendConflictSolvedMessage()
        {
            if (OnConflictSolved != null)
                OnConflictSolved();
        }

        /// <summary>
        /// Stores the choice and resumes at SolveConflict. There the choice counts as the social
        /// login only if it equals _socialLoginData; any other value leads to a login with
        /// _internalLoginData.
        /// </summary>
        public void SoveConflictWith(LoginData selectedLogin)
        {
            _finalLoginData = selectedLogin;
            InitializeNextStep(EInitializationInternalState.SolveConflict);
        }

        /// <summary>
        /// True only while the flow is parked at RaiseConflict.
        /// </summary>
        public bool IsInConflict()
        {
            return _initializationState == EInitializationInternalState.RaiseConflict;
        }

        void OnLoginFailure(BaseServiceError accountError)
        {
            FinishInitializeWithFailure(accountError);
        }

        /// <summary>
        /// The state is stored before the switch so IsInConflict already sees RaiseConflict once
        /// the conflict message goes out. A step that calls a service ends after starting the call
        /// and carries on in its callback; RaiseConflict, LoginSucceeded and UnexpectedError start
        /// no further step.
        /// </summary>
        void InitializeNextStep(EInitializationInternalState nextStep)
        {
            _initializationState = nextStep;

            switch (_initializationState)
            {
                case EInitializationInternalState.GetInternalData:
                    {
                        // Drops earlier internal and social results so a new Init does not reuse
                        // stale data.
                        Reset();

                        // Both outcomes go to TryInternalLogin; the flag set here decides whether
                        // that step logs in or moves to the cloud.
                        AccountServiceFactory.Instance.GetInternalProvider().GetLogin(delegate(PepePlatform.Services.Account.LoginData loginData)
                        {
                            _failedInternal = false;
                            _internalLoginData = loginData;
                            InitializeNextStep(EInitializationInternalState.TryInternalLogin);
                        }, delegate(BaseServiceError error)
                        {
                            _failedInternal = true;
                            InitializeNextStep(EInitializationInternalState.TryInternalLogin);
                        });

                        break;
                    }
                case EInitializationInternalState.GetSocialData:
                    {
                        // Goes straight to TryInternalLogin without reading social data.
                        InitializeNextStep(EInitializationInternalState.TryInternalLogin);

                        break;
                    }
                case EInitializationInternalState.GetSocialLogin:
                    {
                        // If no social login can be found, the flow falls back to the internal
                        // login instead of failing.
                        AccountServiceFactory.Instance.GetAccountService().GetSocialLogin(_socialData, delegate(LoginData loginData)
                        {
                            _socialLoginData = loginData;
                            InitializeNextStep(EInitializationInternalState.TestConflict);
                        }, delegate(BaseServiceError error)
                        {
                            InitializeNextStep(EInitializationInternalState.TryInternalLogin);
                        });

                        break;
                    }
                case EInitializationInternalState.TestConflict:
                    {
                        // Example: when the internal and social logins are equal by Equals, the
                        // flow goes to TrySocialLogin; when they differ, it goes to RaiseConflict.
                        // When there is no internal login, the social login is saved without
                        // asking.
                        if (!_failedInternal)
                        {
                            InitializeNextStep((_internalLoginData.Equals(_socialLoginData)) ? EInitializationInternalState.TrySocialLogin : EInitializationInternalState.RaiseConflict);
                        }
                        else
                        {
                            InitializeNextStep(EInitializationInternalState.TrySaveInternalFromSocial);
                        }

                        break;
                    }
                case EInitializationInternalState.RaiseConflict:
                    {
                        // Nothing continues from here until SoveConflictWith is called.
                        SendConflictMessage(_internalLoginData, _socialLoginData);

                        break;
                    }
                case EInitializationInternalState.SolveConflict:
                    {
                        // Listeners learn the conflict is over before the chosen login is saved or
                        // used.
                        SendConflictSolvedMessage();

                        // Choosing the social login saves it internally before logging in with it;
                        // any other choice logs in with _internalLoginData, not with the chosen
                        // value itself.
                        if (_finalLoginData.Equals(_socialLoginData))
                        {
                            InitializeNextStep(EInitializationInternalState.TrySaveInternalFromSocial);
                        }
                        else
                        {
                            InitializeNextStep(EInitializationInternalState.TryInternalLogin);
                        }

                        break;
                    }
                case EInitializationInternalState.TrySaveInternalFromSocial:
                    {
                        // Skips the save when the internal copy already equals the social login; a
                        // failed save ends the flow with that error.
                        if (!_socialLoginData.Equals(_internalLoginData))
                        {
                            AccountServiceFactory.Instance.GetInternalProvider().SaveLogin(_socialLoginData, delegate()
                            {
                                InitializeNextStep(EInitializationInternalState.TrySocialLogin);
                            }, delegate(BaseServiceError error)
                            {
                                FinishInitializeWithFailure(error);
                            });
                        }
                        else
                        {
                            InitializeNextStep(EInitializationInternalState.TrySocialLogin);
                        }

                        break;
                    }
                case EInitializationInternalState.TrySocialLogin:
                    {
                        // A failed social login ends the flow through OnLoginFailure, with no
                        // fallback.
                        AccountServiceFactory.Instance.GetAccountService().Login(_socialLoginData, delegate(LoginData loginData)
                        {
                            _finalLoginData = loginData;
                            InitializeNextStep(EInitializationInternalState.LoginSucceeded);
                        }, OnLoginFailure);

                        break;
                    }
                case EInitializationInternalState.TryInternalLogin:
                    {
                        // With a readable internal login, a failed login is final. Only an
                        // unreadable internal login leads to the cloud path.
                        if (!_failedInternal)
                        {
                            AccountServiceFactory.Instance.GetAccountService().Login(_internalLoginData, delegate(LoginData loginData)
                            {
                                _finalLoginData = loginData;
                                InitializeNextStep(EInitializationInternalState.LoginSucceeded);
                            }, OnLoginFailure);
                        }
                        else
                        {
                            InitializeNextStep(EInitializationInternalState.GetCloudLogin);
                        }

                        break;
                    }
                case EInitializationInternalState.GetCloudLogin:
                    {
                        // When the cloud provider has no login, a new user is registered instead.
                        AccountServiceFactory.Instance.GetCloudProvider().GetLogin(delegate(PepePlatform.Services.Account.LoginData loginData)
                        {
                            _cloudLoginData = loginData;
                            InitializeNextStep(EInitializationInternalState.TrySaveInternalFromCloud);
                        }, delegate(BaseServiceError error)
                        {
                            InitializeNextStep(EInitializationInternalState.RegisterNewUser);
                        });

                        break;
                    }
                case EInitializationInternalState.TrySaveInternalFromCloud:
                    {
                        // The cloud login is saved with the internal provider before it is used to
                        // log in; a failed save ends the flow.
                        AccountServiceFactory.Instance.GetInternalProvider().SaveLogin(_cloudLoginData, delegate()
                        {
                            InitializeNextStep(EInitializationInternalState.TryCloudLogin);
                        }, FinishInitializeWithFailure);

                        break;
                    }
                case EInitializationInternalState.TryCloudLogin:
                    {
                        AccountServiceFactory.Instance.GetAccountService().Login(_cloudLoginData, delegate(LoginData loginData)
                        {
                            _finalLoginData = loginData;
                            InitializeNextStep(EInitializationInternalState.LoginSucceeded);
                        }, FinishInitializeWithFailure);

                        break;
                    }
                case EInitializationInternalState.RegisterNewUser:
                    {
                        // Registers a user, then saves it internally, then logs in; a failure at
                        // any of these steps ends the flow.
                        AccountServiceFactory.Instance.GetAccountService().RegisterNewLogin(delegate(LoginData loginData)
                        {
                            _newUser = loginData;
                            InitializeNextStep(EInitializationInternalState.SaveInternalNewUser);
                        }, FinishInitializeWithFailure);

                        break;
                    }
                case EInitializationInternalState.SaveInternalNewUser:
                    {
                        AccountServiceFactory.Instance.GetInternalProvider().SaveLogin(_newUser, delegate()
                        {
                            InitializeNextStep(EInitializationInternalState.LoginWithNewUser);
                        }, FinishInitializeWithFailure);

                        break;
                    }
                case EInitializationInternalState.LoginWithNewUser:
                    {
                        AccountServiceFactory.Instance.GetAccountService().Login(_newUser, delegate(LoginData loginData)
                        {
                            _finalLoginData = loginData;
                            InitializeNextStep(EInitializationInternalState.LoginSucceeded);
                        }, FinishInitializeWithFailure);

                        break;
                    }
                case EInitializationInternalState.LoginSucceeded:
                    {
                        // At this point _finalLoginData holds the login returned by the Login call
                        // that succeeded.
                        FinishInitializeWithSuccess();

                        break;
                    }
                case EInitializationInternalState.UnexpectedError:
                    {
                        FinishInitializeWithFailure(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, EClientErrorType.UnexpectedError));

                        break;
                    }
                default:
                    {
                        // Any state that has no case of its own is reported as an unexpected
                        // error.
                        InitializeNextStep(EInitializationInternalState.UnexpectedError);

                        break;
                    }
            }
        }
    }
}
