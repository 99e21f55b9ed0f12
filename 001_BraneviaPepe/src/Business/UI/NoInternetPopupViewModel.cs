/*
 * A popup whose only action, Confirm, closes it through the inherited ClosePopup.
 */
namespace Branevia.Pepe.Business.UI {
    public class NoInternetPopupViewModel : ConnectionStatusPopupViewModel {
        public void Confirm() {
            ClosePopup();
        }
    }
}
