using Branevia.Pepe.Business.Gameplay.HomeScreen.Gacha;
using Branevia.Pepe.Business.Gameplay.HomeScreen.VideoAds;
using Branevia.Pepe.Business.UI.Gacha;
using UnityEngine;

namespace Start
{
    /// <summary>The scene content of the prize wheel and the video ads.</summary>
    public static partial class Scenes
    {
        /// <summary>The home screen's slots of the prize wheel and the video ads (their models are art).</summary>
        private static void StoreHomeSlots(SceneContent scene)
        {
            scene.Root("GachaSlot", typeof(HomeScreenGachaSlot));
            scene.Root("VideoAdsSlot", typeof(HomeScreenVideoAdsSlot));
        }

        /// <summary>The gacha screen's spin button prefabs: blank art with the spin button's view model.</summary>
        private static void GachaSpinButtons(SceneContent scene, GameObject ui)
        {
            var gacha = ui.GetComponentInChildren<GachaViewModel>(true);
            foreach (string field in new[] { "_regionalSpinButtonPrefab", "_premiumSpinButtonPrefab" })
            {
                var prefab = Resources.Load<GameObject>("blank/GachaSpinButton" + field);
                if (prefab.GetComponent<GachaSpinButtonViewModel>() == null) prefab.AddComponent<GachaSpinButtonViewModel>();
                scene.Set(gacha, field, prefab);
            }
        }
    }
}
