/*
 * Shows the conflict when the social account is already linked to another player. It shows the
 * social account name, plus the other player's name and rating when one is given. Overwrite and
 * Restore each open the MANUAL_CONNECT_ARE_YOU_SURE state with an AreYouSureData whose confirm
 * runs the matching ManualConnectData callback. Cancel runs its callback on the next frame and
 * closes the Confirmation layer.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;


namespace Branevia.Pepe.Business.UI.Account
{
    public class SocialLoginManualConnectViewModel : ViewModel
    {
        public PropertyBinding<string> Title;
        public PropertyBinding<string> Message;
        public PropertyBinding<string> AccountName;
        public PropertyBinding<string> PlayerName;
        public PropertyBinding<string> PlayerLevel;

        private ManualConnectData _data;
        private const int _confirmationLayer = (int) UILayerEnum.Confirmation;

        /// <summary>
        /// Must receive a ManualConnectData before OnShow or any button; any other type leaves
        /// _data null.
        /// </summary>
        public override void SetData(object data)
        {
            base.SetData(data);
            _data = data as ManualConnectData;
        }

        public override void OnShow()
        {
            base.OnShow();
            LocalizationService localization = ServiceFactory.Instance.Resolve<LocalizationService>();
            // The localized message holds a {0} placeholder that receives the social account name.
            Message.Value = string.Format(localization.GetLocalizedString("ui_account_already_connected_message_2"), 
                AccountSystem.Instance.SocialProfile.AccountName);
            AccountName.Value = AccountSystem.Instance.SocialProfile.AccountName;
            // Without another player, the name and level bindings keep whatever values they had
            // before.
            if (_data.Other != null)
            {
                PlayerName.Value = _data.Other.Name;
                PlayerLevel.Value = _data.Other.Rating.ToString();
            }

            Title.Value = localization.GetLocalizedString(PepeConstants.SocialPlatformName).ToUpper();
        }

        /// <summary>
        /// Reads _data.Other.Name only when another player is set, like OnShow.
        /// </summary>
        public void Overwrite()
        {
            LocalizationService localization = ServiceFactory.Instance.Resolve<LocalizationService>();
            // The description joins the localized message and the other player's name with one
            // space, so with no other player it ends in a space. No OnCancel is set, so cancelling
            // that dialog only closes it.
            UIManager.Instance.ChangeState("MANUAL_CONNECT_ARE_YOU_SURE", false, new AreYouSureData()
            {
                Description = string.Format("{0} {1}",
                    localization.GetLocalizedString("ui_overwrite_account_message_1"),
                    _data.Other != null ? _data.Other.Name : string.Empty),
                OnConfirm = _data.OnOverwrite
            });
        }

        /// <summary>
        /// The second dialog shows only the restore message, and confirming runs OnRestore.
        /// </summary>
        public void Restore()
        {
            LocalizationService localization = ServiceFactory.Instance.Resolve<LocalizationService>();
            UIManager.Instance.ChangeState("MANUAL_CONNECT_ARE_YOU_SURE", false, new AreYouSureData()
            {
                Description = localization.GetLocalizedString("ui_overwrite_account_message_2"),
                OnConfirm = _data.OnRestore
            });
        }

        public void OnCancel()
        {
            if (_data.OnCancel != null)
            {
                EventProxy.InvokeNextFrame(_data.OnCancel);
            }

            UIManager.Instance.DisableLayer(_confirmationLayer);
        }
    }

    /// <summary>
    /// Callbacks are run by the confirmation dialog or by OnCancel; any of them may be null.
    /// </summary>
    public class ManualConnectData
    {
        public PlayerInfo Other;
        public Action OnOverwrite;
        public Action OnRestore;
        public Action OnCancel;
    }
}
