/*
 * Abstract social-login sub-service of ClientServices. Connect calls answer through either a
 * success callback carrying SocialData or a failure callback carrying a BaseServiceError, while
 * GetSocialData answers at once through a bool and an out parameter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;

namespace Branevia.Pepe.Core.PepePlatform.Account.Services
{
    public abstract class IFBServiceProvider : IClientSubService
    {
        public abstract void AutoConnectToFB(Action<SocialData> onSucceedCallback, Action<BaseServiceError> onFailedCallback);

        public abstract void ConnectToFB(Action<SocialData> onSucceedCallback, Action<BaseServiceError> onFailedCallback);

        public abstract bool GetSocialData(out SocialData data);

        public abstract void DisconnectFromFB();

        /// <summary>
        /// Returns the integer code of the most recent recorded error.
        /// </summary>
        public abstract int GetLastError();

        public abstract void Reset();

        public IFBServiceProvider(ClientServices pParent) : base(pParent)
        {
        }
    }
}
