/*
 * On each show, sets the header to the localized text for the Google Play key, upper-cased with
 * the current culture.
 */
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Account
{
    public class AccountBindErrorViewModel : ViewModel
    {
        public PropertyBinding<string> Header;

        public string GooglePlayLocalizationKey = "google_play_games";
        public string GameCenterLocalizationKey = "game_center";

        public override void OnShow()
        {
            Header.Value = ServiceFactory.Instance.Resolve<LocalizationService>().
                GetLocalizedString(GooglePlayLocalizationKey).ToUpper();
        }
    }
}
