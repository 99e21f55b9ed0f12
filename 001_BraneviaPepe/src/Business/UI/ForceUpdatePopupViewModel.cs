/*
 * Shows the new-version popup and sends the player to the platform store. OnShow fills in the
 * texts, then stops every EventProxy coroutine and resets the service factory. The texts are
 * localized first because the localization service is resolved before that reset.
 */
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Util;

namespace Branevia.Pepe.Business.UI
{
  public class ForceUpdatePopupViewModel : ViewModel
  {
    public PropertyBinding<string> HeaderText = new PropertyBinding<string>();
    public PropertyBinding<string> MsgText = new PropertyBinding<string>();
    public PropertyBinding<string> OkButton = new PropertyBinding<string>();

    private ExternalUrlFacade _externalUrlFacade;

    public override void OnShow()
    {
      base.OnShow();

      var localizationService = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();
      HeaderText.Value = localizationService.Localize("ui_new_version_header");
      MsgText.Value = localizationService.Localize("ui_new_version_message");
      OkButton.Value = localizationService.Localize("bt_ok");

      EventProxy.StopAllCoroutines();
      Frictionless.ServiceFactory.Instance.Reset();
    }

    public void OnOkButtonClick()
    {
      if (_externalUrlFacade == null)
        _externalUrlFacade = Frictionless.ServiceFactory.Instance.Resolve<ExternalUrlFacade>();
      _externalUrlFacade.OpenPlatformStore();
    }
  }
}
