/*
 * Drives the game settings panel. On show it fills the player id, client version, platform flags,
 * sound and notification toggles and social-account state. Its handlers toggle settings, open
 * help, achievements and social links, and bind or unbind a social login through AccountSystem.
 * Binding and unbinding complete through callbacks: the connect button is disabled while a request
 * runs and is re-enabled by the response, a cancelled dialog or the app regaining focus. A bind
 * conflict opens a dialog whose overwrite choice retries the bind with force set and whose restore
 * choice switches to the other account's login.
 */
using System.Runtime.CompilerServices;
using Branevia.Messaging;
using Branevia.Pepe.Business.Manager.Data;
using Branevia.Pepe.Business.UI.Account;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.Account.Social;
using Branevia.UI.Base;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using Branevia.Util;

namespace Branevia.Pepe.Business.UI
{
    public class GameSettingsViewModel : ViewModel
    {
        #region Observers
        public PropertyBinding<string> PlayerIdBinding;
        public PropertyBinding<string> ClientVersionBinding;
        public PropertyBinding<string> SocialLoginLabelBinding;
        public PropertyBinding<bool> SocialLoginButtonEnabledBinding;
        public PropertyBinding<bool> IsAccountBound;
        public PropertyBinding<bool> IsIOSBinding;
        public PropertyBinding<bool> IsAndroidBinding;
        public PropertyBinding<bool> AchievementsEnabled;
        public PropertyBinding<bool> IsNotificationEnabled;
        public PropertyBinding<bool> IsSoundEnabled;
        #endregion

        #region Members

        /// <summary>
        /// Both services are held as LazyObject wrappers built from the Resolve method, and every
        /// use reads them through Value.
        /// </summary>
        private readonly LazyObject<MobileFacade> _mobileFacade;
        private readonly LazyObject<LocalizationService> _localization;
        private ExternalUrlFacade _externalUrlFacade;

        #endregion

        protected GameSettingsViewModel()
        {
            _mobileFacade = new LazyObject<MobileFacade>(ServiceFactory.Instance.Resolve<MobileFacade>);
            _localization =
                new LazyObject<LocalizationService>(ServiceFactory.Instance.Resolve<LocalizationService>);
        }

        #region UI Actions

        public override void OnShow()
        {
            base.OnShow();

            // Each label is a localized key followed by a live value, for example the localized
            // "player_id" text, a colon and the account owner.
            PlayerIdBinding.Value =
                $"{_localization.Value.Localize("player_id")}: {AccountSystem.Instance.AccountInfo.Owner}";
            ClientVersionBinding.Value =
                $"{_localization.Value.Localize("client")}: {PepeServiceConfiguration.Instance.EnvironmentName} - {MobileFacade.GetClientVersion()}";
            
            // Refreshes IsAccountBound and AchievementsEnabled from the current AccountSystem
            // state each time the panel opens.
            UpdateAccountBoundState();
            UpdateAchievementsButtonState();
            
            SocialLoginButtonEnabledBinding.Value = true;

            // The platform flags and the social login label are fixed values here and are not read
            // from the running platform.
            IsIOSBinding.Value = false;
            IsAndroidBinding.Value = true;
            SocialLoginLabelBinding.Value = "Google Play";

            IsSoundEnabled.Value = _mobileFacade.Value.EnableSound;
            IsNotificationEnabled.Value = _mobileFacade.Value.EnableNotification;

            // Resolved once and cached; the Facebook, Twitter and Instagram handlers read this
            // field, so they depend on OnShow having run first.
            if (_externalUrlFacade == null)
            {
                _externalUrlFacade = ServiceFactory.Instance.Resolve<ExternalUrlFacade>();
            }
        }

        public void HandleHelpButtonPressed()
        {
            ServiceFactory.Instance.Resolve<HelpFacade>().RequestSupport();
        }

        public void HandleAchievementsButtonPressed()
        {
            AchievementFacade.ShowAchievementUI();
        }

        public void HandleToSAndPrivacy()
        {
            ServiceFactory.Instance.Resolve<HelpFacade>().ShowTermsAndPrivacy();
        }


        #endregion

        #region Callbacks

        public void HandleCloseButtonPressed()
        {
            
        }

        public void HandleSoundButtonPressed()
        {
            // The flag is flipped first and the global listener volume then follows it: on gives
            // full volume 1, off gives 0.
            _mobileFacade.Value.EnableSound = !_mobileFacade.Value.EnableSound;
            AudioListener.volume = _mobileFacade.Value.EnableSound ? 1.0f : 0.0f;
        }

        public void HandleNotificationButtonPressed()
        {
            // Stores the negated setting, then pushes the new state through
            // UpdatePushNotificationInfo.
            _mobileFacade.Value.SetEnableNotifications(!_mobileFacade.Value.EnableNotification);
            _mobileFacade.Value.UpdatePushNotificationInfo();
        }

        public void HandleConnectButtonPressed()
        {
            // Stays disabled until BindResponse, the conflict dialog's cancel or
            // OnApplicationFocus enables it again.
            SocialLoginButtonEnabledBinding.Value = false;
            BindAccount();
        }

        public void HandleDisconnectButtonPressed()
        {
            var accountName = AccountSystem.Instance.SocialProfile.AccountName;
            var description = ServiceFactory.Instance.Resolve<LocalizationService>().GetLocalizedString("ui_disconnecting_account_message");
            // The account name is inserted into the localized message with string.Format.
            var message = string.Format(description, accountName);

            // Nothing is unbound yet; the confirmation state calls OnConfirmDisconnectPressed or
            // OnCancelDisconnectPressed.
            UIManager.Instance.ChangeState("MANUAL_CONNECT_ARE_YOU_SURE", false, new AreYouSureData()
            {
                Description = message,
                OnConfirm = OnConfirmDisconnectPressed,
                OnCancel = OnCancelDisconnectPressed
            });
        }

        private void OnConfirmDisconnectPressed()
        {
            AccountSystem.Instance.Unbind(UnbindResponse);
        }

        private void OnCancelDisconnectPressed()
        {
            EnableConnectButton();
        }

        #endregion

        public void OnCloseButtonPressed()
        {
            UIManager.Instance.DisableLayer(UILayerConstants.GAME_SETTINGS_LAYER);
        }

        public void OnFacebookButtonPressed()
        {
            _externalUrlFacade.OpenFacebook();
        }

        public void OnTwitterButtonPressed()
        {
            _externalUrlFacade.OpenTwitter();
        }

        public void OnInstagramButtonPressed()
        {
            _externalUrlFacade.OpenInstagram();
        }

        #region Implementation

        private void UpdateAccountBoundState()
        {
            IsAccountBound.Value = AccountSystem.Instance.AccountInfo.SocialLoginBound;
        }

        private void UpdateAchievementsButtonState()
        {
            AchievementsEnabled.Value =
                AccountSystem.Instance.SocialProfile.IsAuthenticated &&
                AccountSystem.Instance.SocialProfile.AchievementsEnabled;
        }

        private void EnableConnectButton()
        {
            SocialLoginButtonEnabledBinding.Value = true;
        }

        #region Unbound handling

        /// <summary>
        /// Runs the same way for success and failure: it re-enables the button and rereads the
        /// bound and achievement state.
        /// </summary>
        private void UnbindResponse(bool success)
        {
            SocialLoginButtonEnabledBinding.Value = true;
            UpdateAccountBoundState();
            UpdateAchievementsButtonState();
        }
        #endregion

        #region Bind Handling

        /// <summary>
        /// Callback for both bind and force bind. It always restores the button and state first.
        /// Success is tracked in analytics, a failure with conflict player info opens the manual
        /// connect choice, and a failure without it does nothing more.
        /// </summary>
        private void BindResponse(bool success, LoginData accConflictWith, PlayerInfo accConflictPlayerInfo)
        {
            SocialLoginButtonEnabledBinding.Value = true;
            UpdateAccountBoundState();
            UpdateAchievementsButtonState();
            if (success)
            {
                AnalyticsManager.Instance.TrackClientReset("Social Login Connected", false);
            }
            // Conflict means that the user is logged in with another social account
            else if (accConflictPlayerInfo != null)
            {
                UIManager.Instance.ChangeState("MANUAL_CONNECT", false, new ManualConnectData()
                {
                    Other = accConflictPlayerInfo,
                    OnOverwrite = OnOverwritePressed,
                    OnRestore = () => OnRestorePressed(accConflictWith, accConflictPlayerInfo),
                    OnCancel = OnCancelPressed
                });
            }
        }

        private void OnOverwritePressed()
        {
            // Retries the bind with force set; its result comes back through BindResponse again.
            ForceBindAccount();
        }

        private void OnRestorePressed(LoginData accConflictWith, PlayerInfo accConflictPlayerInfo)
        {
            // Saves the conflicting account's login data and player info, passing true as the
            // third argument.
            AccountSystem.Instance.SaveLogin(accConflictWith, accConflictPlayerInfo, true);
        }

        private void OnCancelPressed()
        {
            EnableConnectButton();
        }
        #endregion

        /// <summary>
        /// ContextMenu also lets these bind calls be started from the Unity inspector; the bool
        /// passed to Bind is the only difference between the two.
        /// </summary>
        [ContextMenu("BindAccount")]
        private void BindAccount()
        {
            AccountSystem.Instance.Bind(false, BindResponse);
        }

        [ContextMenu("ForceBindAccount")]
        private void ForceBindAccount()
        {
            AccountSystem.Instance.Bind(true, BindResponse);
        }

        /// <summary>
        /// Unity invokes this by name when the app gains or loses focus. On return to the app with
        /// the button still disabled, the button is re-enabled and the state refreshed unless the
        /// social profile is still authenticating, so a login flow left outside the app does not
        /// leave the button stuck.
        /// </summary>
        [UsedImplicitly]
        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus && !SocialLoginButtonEnabledBinding.Value)
            {
                if (AccountSystem.Instance.SocialProfile.ConnectionState !=
                    ESocialConnectionState.Authenticating)
                {
                    SocialLoginButtonEnabledBinding.Value = true;
                    UpdateAccountBoundState();
                    UpdateAchievementsButtonState();
                }
            }
        }

        #endregion
    }
}
