/*
 * Handles the Okay button of the alliance kick notice: it closes layer 1, then switches the UI to
 * the CITY_BUILDER state.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.Alliance.Joined
{
    public class AllianceKickDialogViewModel : ViewModel
    {
        public void OnOkButton()
        {
            UIManager.Instance.DisableLayer(1);
            UIManager.Instance.ChangeState("CITY_BUILDER");
        }
    }
}
