/*
 * Shows the confirm or cancel choice for placing a building. Either button switches the UI back to
 * the CITY_BUILDER state and raises one BuildingPlacementResultMessage that says whether placement
 * was confirmed. Meanwhile HasValidPosition follows the PlacementConfirmAttrMessage updates; the
 * listener is added in OnUiInitialized and removed in Destroy.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
    public class PlacementConfirmationViewModel : ViewModel
    {
        public PropertyBinding<bool> HasValidPosition;

        /// <summary>
        /// Set by the first button press and cleared in OnShow, so each showing sends at most one
        /// result even if taps repeat or both buttons are pressed.
        /// </summary>
        private bool _requested;
        
        public override void OnShow()
        {
            base.OnShow();
            _requested = false;
        }

        public void PlacementConfirmOk()
        {
            if (!_requested)
            {
                _requested = true;
                UIManager.Instance.ChangeState("CITY_BUILDER");
                MessageRouter.RaiseMessage(new BuildingPlacementResultMessage
                {
                    HasConfirmed = true
                });
            }
        }

        public void PlacementConfirmCancel()
        {
            if (!_requested)
            {
                _requested = true;
                UIManager.Instance.ChangeState("CITY_BUILDER");
                MessageRouter.RaiseMessage(new BuildingPlacementResultMessage
                {
                    HasConfirmed = false
                });
            }
        }

        public override void OnUiInitialized()
        {
            MessageRouter.AddListener<PlacementConfirmAttrMessage>(OnPlacementConfirmAttrMessageReceived);
        }

        public void Destroy()
        {
            MessageRouter.RemoveListener<PlacementConfirmAttrMessage>(OnPlacementConfirmAttrMessageReceived);
        }

        private void OnPlacementConfirmAttrMessageReceived(PlacementConfirmAttrMessage obj)
        {
            // True only when the message reports both visible and a valid position.
            HasValidPosition.Value = obj.IsVisible && obj.IsValidPosition;
        }
    }
}
