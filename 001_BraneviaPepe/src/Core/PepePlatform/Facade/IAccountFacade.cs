/*
 * Account facade covering initialization, state, player info, name changes, age, social profile
 * binding, bans and push notification settings. Asynchronous calls report through callbacks, such
 * as the bool from ChangePlayerName and the separate success and failure actions of Refresh.
 */
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine;
using System;
namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public interface IAccountFacade
    {
        void BanPlayer();

        void BindPlayerSocialProfile();

        void BindSocialProfile();

        void ChangePlayerName(string playerName, Action<bool> callback);

        EAccountState GetState();

        /// <summary>
        /// The login data comes back through an out parameter, which every implementation must
        /// assign, even when it returns false.
        /// </summary>
        bool GetUserAccount(out LoginData loginData);

        void Initialize();

        bool IsBinded();

        PlayerInfo PlayerInfo { get; }

        void Refresh(Action onRefresSuccess, Action onRefresFailure);

        void Reset();

        void SetAge(int age);

        EAccountState State { get; }

        void UnbindPlayerSocialProfile();

        void UpdatePlayerName();

        void UpdatePushNotificationInfo(bool enable, string token);

        void VerifyPlayerHasSocialProfile(Action<bool> callback);
    }
}
