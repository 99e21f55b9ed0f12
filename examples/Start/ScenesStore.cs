using Branevia.Pepe.Business.UI.Gacha;
using Branevia.Pepe.Business.UI.Shop;
using UnityEngine;

namespace Start
{
    /// <summary>The scene content of the buildings shop and of the prize wheel (its home screen slot is the hub's, ScenesBank.cs).</summary>
    public static partial class Scenes
    {
        /// <summary>The buildings shop's list, which the screen fills as its entry's clip ends (AnimatorChangeDataDone).</summary>
        private static void ShopBuildingsUi(SceneContent scene, GameObject ui)
        {
            GameObject shop = ViewOf<ShopBuildingsViewModel>(ui);
            ListOf(scene, shop, "Buildings", typeof(ShopBuildingItemViewModel));
            scene.AnimatorState(shop, "in", onExit: "AnimatorChangeDataDone");
        }

        /// <summary>The gacha screen's spin button prefabs: blank art with the spin button's view model; its wheel's animator.</summary>
        private static void GachaSpinButtons(SceneContent scene, GameObject ui)
        {
            var gacha = ui.GetComponentInChildren<GachaViewModel>(true);
            foreach (string field in new[] { "_regionalSpinButtonPrefab", "_premiumSpinButtonPrefab" })
            {
                var prefab = Resources.Load<GameObject>("blank/GachaSpinButton" + field);
                if (prefab.GetComponent<GachaSpinButtonViewModel>() == null) prefab.AddComponent<GachaSpinButtonViewModel>();
                scene.Set(gacha, field, prefab);
            }

            // The wheel of the plainest data (game-items/gacha.json: asset_gacha_city_wheel), blank art with its animator:
            // the state that the wheel's spawner triggers as the wheel shows, whose end lets the screen spin it
            // (OnGachaInFinished).
            var wheel = Resources.Load<GameObject>("UI/Gacha/gacha_city_wheel");
            if (wheel.GetComponent<Animator>() == null) scene.AnimatorState(wheel, "gatcha_in", onExit: "OnGachaInFinished");
        }
    }
}
