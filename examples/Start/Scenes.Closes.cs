using System;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Business.UI.Notifications;
using Branevia.Pepe.Business.UI.PlayerProfile;
using Branevia.UI.Base.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>scene_ui's close buttons of the popups whose view models have no close of their own, and the leaderboards' close.</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The energy shop's popup (BUY_ENERGY_POPUP, which no view model of the code shows) and the player profile's, each
        /// with a close button that closes the popups' layer; the error popup's, which tells its view model
        /// (OnCloseErrorPopup: its close operation and the error's callback) and closes the errors' layer; the
        /// leaderboards' close, back to the home world they came from.
        /// </summary>
        private static void ClosesUi(SceneContent scene, GameObject ui)
        {
            LayerCloseButton(scene, scene.View(ui, "BuyEnergyPopup", new[] { "BUY_ENERGY_POPUP" }), Popups);
            LayerCloseButton(scene, ViewOf<PlayerProfileViewModel>(ui), Popups);
            GameObject error = ViewOf<ErrorNotificationViewModel>(ui);
            LayerCloseButton(scene, error, Errors, typeof(Button)).GetComponent<Button>().onClick.AddListener(error.GetComponent<ErrorNotificationViewModel>().OnCloseErrorPopup);
            CloseButton(scene, ViewOf<CompetitiveLeaderboardViewModel>(ui));
        }

        /// <summary>A popup's close button, whose tap leaves the layer's state (DisableLayerComponent) after its other handlers.</summary>
        private static GameObject LayerCloseButton(SceneContent scene, GameObject popup, int layer, params Type[] handlers)
        {
            GameObject button = scene.Child(popup, "CloseButton", typeof(RectTransform));
            foreach (Type handler in handlers) button.AddComponent(handler);
            scene.Set(button.AddComponent<DisableLayerComponent>(), "_layer", layer);
            return button;
        }
    }
}
