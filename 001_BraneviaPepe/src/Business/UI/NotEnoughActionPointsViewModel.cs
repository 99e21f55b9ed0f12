/*
 * Clicking OK closes the not-enough-action-points view by disabling UI layer 1.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI {
    public class NotEnoughActionPointsViewModel : ViewModel {
        public void OnOkClick() {
            UIManager.Instance.DisableLayer(1);
        }
    }
}
