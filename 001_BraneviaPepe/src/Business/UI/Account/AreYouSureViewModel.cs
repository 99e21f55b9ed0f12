/*
 * Confirmation dialog driven by the AreYouSureData it is given. The title is the upper-cased
 * localized social platform name, and the message is the description. Either button closes the
 * Confirmation layer, then runs the matching callback on the next frame.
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
    public class AreYouSureViewModel : ViewModel
    {
        public PropertyBinding<string> Title;
        public PropertyBinding<string> Message;
        private const int _confirmationLayer = (int)UILayerEnum.Confirmation;
        private AreYouSureData _data;

        /// <summary>
        /// Must receive an AreYouSureData before OnShow; any other type leaves _data null.
        /// </summary>
        public override void SetData(object data)
        {
            base.SetData(data);
            _data = data as AreYouSureData;
        }

        public override void OnShow()
        {
            base.OnShow();

            Title.Value = ServiceFactory.Instance.Resolve<LocalizationService>()
                .GetLocalizedString(PepeConstants.SocialPlatformName).ToUpper();

            Message.Value = _data.Description;
        }

        public void OnConfirm()
        {
            CloseAndExecute(_data.OnConfirm);
        }
        public void OnCancel()
        {
            CloseAndExecute(_data.OnCancel);
        }

        /// <summary>
        /// The action is deferred a frame, so the layer is disabled first; a null action is
        /// skipped, but the layer still closes.
        /// </summary>
        private void CloseAndExecute(Action action)
        {
            if (action != null)
            {
                EventProxy.InvokeNextFrame(action);
            }
            UIManager.Instance.DisableLayer(_confirmationLayer);
        }
    }

    public class AreYouSureData
    {
        public string Description;
        public Action OnConfirm;
        public Action OnCancel;
    }
}
