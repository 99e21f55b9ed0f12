/*
 * Declares the online account service contract and an error value built from a transport error
 * response. Account operations take a LoginData where needed and answer asynchronously through a
 * success callback and a failure callback carrying a BaseServiceError. GetPlayerInfo returns
 * nothing, and the class exposes OnGetPlayerInfo and OnDisconnectedFromServer delegates for
 * subscribers to assign.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Pepe.Client.Services.Transport.Account.Player.V1;
using Pepe.Client.Services.Transport.error;

namespace Branevia.Pepe.Core.PepePlatform.Account.Services {
	public struct OnlineAccountError {
		public int HttpResponse;
		public string Message;
		public TECustomErrorType CustomError;

		/// <summary>
		/// The HTTP code comes from the response itself, but the message and type come from its
		/// nested customError.
		/// </summary>
		public OnlineAccountError(global::Pepe.Client.Services.Common.Model.Response.ErrorResponse response) {
			this.HttpResponse = response.Code;
			this.Message = response.customError.Info;
			this.CustomError = response.customError.Type;
		}
	}

	public abstract class IOnlineAccountService : IClientSubService {
		public Action OnDisconnectedFromServer;
		public Action<TPlayer> OnGetPlayerInfo;

		/// <summary>
		/// Takes SocialData from the social provider and answers with the account LoginData tied to
		/// it.
		/// </summary>
		public abstract void GetSocialLogin(SocialData socialData, Action<LoginData> onSucceedCallback, Action<BaseServiceError> onFailedCallback);

		public abstract void RegisterNewLogin(Action<LoginData> onLoginCreated, Action<BaseServiceError> onLoginCreateFailed);

		public abstract void BindSocial(LoginData loginData, Action<LoginData> onBindSuccess, Action<BaseServiceError> onBindFailure);

		public abstract void UnbindSocial(LoginData loginData, Action<LoginData> onUnbindSuccess, Action<BaseServiceError> onUnbindFailure);

		public abstract void Login(LoginData loginData, Action<LoginData> onLoginSuccess, Action<BaseServiceError> onLoginFailure);

		/// <summary>
		/// Unlike the other operations, the success callback carries no LoginData.
		/// </summary>
		public abstract void Refresh(LoginData loginData, Action onRefreshSuccess, Action<BaseServiceError> onRefreshFailed);

		public abstract void GetPlayerInfo();

		public abstract void SetPushNotificationInfo();

		public abstract void BindPlayerSocialProfile();

		protected IOnlineAccountService(ClientServices pParent) : base(pParent) {}
	}
}
