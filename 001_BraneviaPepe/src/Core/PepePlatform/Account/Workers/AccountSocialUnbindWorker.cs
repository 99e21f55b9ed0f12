/*
 * Detaches a social account from a login in three steps, each started from the callback of the one
 * before. The account service unbinds on the server, and the returned login is then saved with the
 * internal provider and after that with the cloud provider. A server failure or an internal save
 * failure ends the flow through OnUnbindingFailure. A cloud save failure is ignored, and success
 * is still reported with the login the server returned.
 */
using System;

using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Account.Services;

namespace Branevia.Pepe.Core.PepePlatform.Account.Workers
{
    public class AccountSocialUnbindWorker
    {
        private enum EUnbindingState
        {
            UnbindingFromServer = 0,
            OverwriteInternal = 1,
            OverwriteCloud = 2,

            UnexpectedError = 3,
            Success = 4
        }

        EUnbindingState _unbindingState;

        /// <summary>
        /// Holds the login passed to Init until the server's result replaces it; that result is
        /// what gets saved and reported.
        /// </summary>
        LoginData _unbindUserLogin;

        public Action<LoginData> OnUnbindingSuccess;
        public Action<BaseServiceError> OnUnbindingFailure;

        public AccountSocialUnbindWorker()
        {

        }

        void FinishUnbindingWithFailure(BaseServiceError failure)
        {
            if (OnUnbindingFailure != null)
                OnUnbindingFailure(failure);
        }

        void FinishUnbindingWithSuccess()
        {
            if (OnUnbindingSuccess != null)
                OnUnbindingSuccess(_unbindUserLogin);
        }

        public void Init(LoginData login)
        {
            _unbindUserLogin = login;
            UnbindingNextStep(EUnbindingState.UnbindingFromServer);
        }

        /// <summary>
        /// There is nothing to clear here, because Init overwrites both the login and the state.
        /// </summary>
        public void Reset()
        {

        }

        /// <summary>
        /// The state is stored before the switch; a step that calls a service ends after starting
        /// the call and continues in its callback.
        /// </summary>
        void UnbindingNextStep(EUnbindingState nextStep)
        {
            _unbindingState = nextStep;

            switch (_unbindingState)
            {
                case EUnbindingState.UnbindingFromServer:
                    {
                        AccountServiceFactory.Instance.GetAccountService().UnbindSocial(_unbindUserLogin, delegate(LoginData loginData)
                        {
                            _unbindUserLogin = loginData;
                            UnbindingNextStep(EUnbindingState.OverwriteInternal);
                        }, FinishUnbindingWithFailure);

                        break;
                    }
                case EUnbindingState.OverwriteInternal:
                    {
                        AccountServiceFactory.Instance.GetInternalProvider().SaveLogin(_unbindUserLogin, delegate()
                        {
                            UnbindingNextStep(EUnbindingState.OverwriteCloud);
                        }, FinishUnbindingWithFailure);

                        break;
                    }
                case EUnbindingState.OverwriteCloud:
                    {
                        AccountServiceFactory.Instance.GetCloudProvider().SaveLogin(_unbindUserLogin, delegate()
                        {
                            UnbindingNextStep(EUnbindingState.Success);
                        }, delegate(BaseServiceError error)
                        {
                            // A failed cloud save still goes on to Success.
                            UnbindingNextStep(EUnbindingState.Success);
                        });

                        break;
                    }
                case EUnbindingState.UnexpectedError:
                    {
                        FinishUnbindingWithFailure(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, EClientErrorType.UnexpectedError));

                        break;
                    }
                case EUnbindingState.Success:
                    {
                        FinishUnbindingWithSuccess();

                        break;
                    }
                default:
                    {
                        // Any state that has no case of its own is reported as an unexpected
                        // error.
                        UnbindingNextStep(EUnbindingState.UnexpectedError);

                        break;
                    }
            }
        }
    }
}
