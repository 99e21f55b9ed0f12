/*
 * Binds a social account to a given user login as a state machine. BindingNextStep stores the
 * state and runs its step, and each service callback calls it again with the next state. Init
 * connects to the social service and then asks the account service which login the social account
 * already has. If there is none, the social identity is bound to the user and the result is saved
 * with the internal provider and then the cloud provider. If the social account belongs to the
 * same login, binding finishes at once. If it belongs to another login, the flow waits at
 * RaiseConflict until SoveConflictWith gives the choice.
 */
using System;

using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Account.Services;

namespace Branevia.Pepe.Core.PepePlatform.Account.Workers
{
    public class AccountSocialBindWorker
    {
        private enum EBindingState
        {
            GetUserAndSocial = 0,
            GetSocialLogin = 1,

            TestConflict = 2,
            RaiseConflict = 3,
            SolveConflict = 4,

            LoginOldSocial = 5,
            UnbindOldSocial = 6,
            LoginCurrentUser = 7,

            OverwriteInternal = 8,
            OverwriteCloud = 9,

            Bind = 10,
            BindSucess = 11,

            UnexpectedError = 12
        }

        /// <summary>
        /// Stays at RaiseConflict while the caller decides a conflict; IsInConflict reads it.
        /// </summary>
        EBindingState _bindingState;

        /// <summary>
        /// User login given to Init, which the social account is bound to.
        /// </summary>
        LoginData _bindingUserLogin;
        /// <summary>
        /// Login that GetSocialLogin reports the social account is already linked to.
        /// </summary>
        LoginData _bindingSocialLogin;
        /// <summary>
        /// Login passed to OnBindingSuccess; SoveConflictWith also stores the caller's choice here.
        /// </summary>
        LoginData _bindingFinalLogin;

        /// <summary>
        /// Identity returned by ConnectToFB; its id and token are copied into the login that is
        /// bound and saved.
        /// </summary>
        SocialData _bindingSocialData = new SocialData();

        /// <summary>
        /// Set only when a conflict is settled in favour of the social account's existing login, so
        /// the caller knows the active login changed.
        /// </summary>
        private bool _needReset;

        /// <summary>
        /// Receives _needReset and the final login.
        /// </summary>
        public Action<bool, LoginData> OnBindingSuccess;
        public Action<BaseServiceError> OnBindingFailure;
        public Action<LoginData, LoginData> OnConflict;
        public Action OnConflictSolved;

        public AccountSocialBindWorker()
        {

        }

        void FinishBindingWithFailure(BaseServiceError failure)
        {
            if (OnBindingFailure != null)
                OnBindingFailure(failure);
        }

        void FinishBindingWithSuccess(LoginData login)
        {
            if (OnBindingSuccess != null)
                OnBindingSuccess(_needReset, login);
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
        /// Clears only the reset flag; the stored logins stay until the next binding overwrites
        /// them.
        /// </summary>
        public void Reset()
        {
            _needReset = false;
        }

        public void Init(LoginData login)
        {
            _bindingUserLogin = login;
            BindingNextStep(EBindingState.GetUserAndSocial);
        }

        /// <summary>
        /// A choice equal to _bindingSocialLogin switches to that login. Any other choice detaches
        /// the social account from that login and binds it to the user.
        /// </summary>
        public void SoveConflictWith(LoginData selectedLogin)
        {
            _bindingFinalLogin = selectedLogin;
            BindingNextStep(EBindingState.SolveConflict);
        }

        public bool IsInConflict()
        {
            return _bindingState == EBindingState.RaiseConflict;
        }

        void BindingNextStep(EBindingState nextStep)
        {
            _bindingState = nextStep;

            switch (_bindingState)
            {
                case EBindingState.GetUserAndSocial:
                    {
                        // Cleared here so a flag left from an earlier binding does not carry into
                        // this one.
                        Reset();
                        AccountServiceFactory.Instance.GetFBService().ConnectToFB(delegate(SocialData data)
                        {
                            _bindingSocialData = data;
                            BindingNextStep(EBindingState.GetSocialLogin);
                        }, delegate(BaseServiceError error)
                        {
                            FinishBindingWithFailure(error);
                        });

                        break;
                    }
                case EBindingState.GetSocialLogin:
                    {
                        AccountServiceFactory.Instance.GetAccountService().GetSocialLogin(_bindingSocialData, delegate(LoginData loginData)
                        {
                            _bindingSocialLogin = loginData;
                            BindingNextStep(EBindingState.TestConflict);
                        }, delegate(BaseServiceError serviceError)
                        {
                            // Any failure to find a login for this social account is treated as
                            // the account being unbound, and the flow goes straight to Bind.
                            BindingNextStep(EBindingState.Bind);
                        });

                        break;
                    }
                case EBindingState.TestConflict:
                    {
                        // Example: if the social account is already linked to the user's own
                        // login, there is nothing to bind and binding finishes with that login; a
                        // different login raises a conflict.
                        if (!_bindingUserLogin.Equals(_bindingSocialLogin))
                        {
                            BindingNextStep(EBindingState.RaiseConflict);
                        }
                        else
                        {
                            _bindingFinalLogin = _bindingSocialLogin;
                            BindingNextStep(EBindingState.BindSucess);
                        }

                        break;
                    }
                case EBindingState.RaiseConflict:
                    {
                        // Nothing continues from here until SoveConflictWith is called.
                        SendConflictMessage(_bindingUserLogin, _bindingSocialLogin);

                        break;
                    }
                case EBindingState.SolveConflict:
                    {
                        SendConflictSolvedMessage();

                        // Keeping the social account's login skips binding and only saves that
                        // login. The other choice first detaches the social account from its old
                        // login.
                        if (_bindingSocialLogin.Equals(_bindingFinalLogin))
                        {
                            _needReset = true;
                            BindingNextStep(EBindingState.OverwriteInternal);
                        }
                        else
                        {
                            BindingNextStep(EBindingState.LoginOldSocial);
                        }

                        break;
                    }
                case EBindingState.LoginOldSocial:
                    {
                        // Logs in as the old login, unbinds it, then logs back in as the user.
                        // These steps run in that order, and a failure at any of them ends the
                        // binding.
                        AccountServiceFactory.Instance.GetAccountService().Login(_bindingSocialLogin, delegate(LoginData data)
                        {
                            BindingNextStep(EBindingState.UnbindOldSocial);
                        }, delegate(BaseServiceError error)
                        {
                            FinishBindingWithFailure(error);
                        });

                        break;
                    }
                case EBindingState.UnbindOldSocial:
                    {
                        AccountServiceFactory.Instance.GetAccountService().UnbindSocial(_bindingSocialLogin, delegate(LoginData data)
                        {
                            BindingNextStep(EBindingState.LoginCurrentUser);
                        }, delegate(BaseServiceError error)
                        {
                            FinishBindingWithFailure(error);
                        });

                        break;
                    }
                case EBindingState.LoginCurrentUser:
                    {
                        AccountServiceFactory.Instance.GetAccountService().Login(_bindingUserLogin, delegate(LoginData data)
                        {
                            BindingNextStep(EBindingState.Bind);
                        }, delegate(BaseServiceError error)
                        {
                            FinishBindingWithFailure(error);
                        });

                        break;
                    }
                case EBindingState.Bind:
                    {
                        // Starts from the user's login and writes the social id and token into its
                        // SocialData before the server is asked to bind.
                        _bindingFinalLogin = _bindingUserLogin;
                        _bindingFinalLogin.SocialData.AccessToken = _bindingSocialData.AccessToken;
                        _bindingFinalLogin.SocialData.SocialId = _bindingSocialData.SocialId;

                        AccountServiceFactory.Instance.GetAccountService().BindSocial(_bindingFinalLogin, delegate(LoginData loginData)
                        {
                            // The login returned by the server replaces the one that was sent.
                            _bindingFinalLogin = loginData;
                            BindingNextStep(EBindingState.OverwriteInternal);
                        }, delegate(BaseServiceError error)
                        {
                            FinishBindingWithFailure(error);
                        });

                        break;
                    }
                case EBindingState.OverwriteInternal:
                    {
                        // Writes the id and token from this connection again, so the saved login
                        // carries them on both the Bind path and the conflict path.
                        _bindingFinalLogin.SocialData.AccessToken = _bindingSocialData.AccessToken;
                        _bindingFinalLogin.SocialData.SocialId = _bindingSocialData.SocialId;

                        AccountServiceFactory.Instance.GetInternalProvider().SaveLogin(_bindingFinalLogin, delegate()
                        {
                            BindingNextStep(EBindingState.OverwriteCloud);
                        }, delegate(BaseServiceError error)
                        {
                            FinishBindingWithFailure(error);
                        });

                        break;
                    }
                case EBindingState.OverwriteCloud:
                    {
                        // A failed cloud save is ignored; both outcomes report success.
                        AccountServiceFactory.Instance.GetCloudProvider().SaveLogin(_bindingFinalLogin, delegate()
                        {
                            BindingNextStep(EBindingState.BindSucess);
                        }, delegate(BaseServiceError error)
                        {
                            BindingNextStep(EBindingState.BindSucess);
                        });

                        break;
                    }
                case EBindingState.BindSucess:
                    {
                        FinishBindingWithSuccess(_bindingFinalLogin);

                        break;
                    }
                case EBindingState.UnexpectedError:
                    {
                        FinishBindingWithFailure(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, EClientErrorType.UnexpectedError));

                        break;
                    }
                default:
                    {
                        // Any state that has no case of its own is reported as an unexpected
                        // error.
                        BindingNextStep(EBindingState.UnexpectedError);

                        break;
                    }
            }
        }
    }
}
