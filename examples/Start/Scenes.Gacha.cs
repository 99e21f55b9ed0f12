using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.CityPrizes;
using Branevia.Pepe.Business.UI.CustomBindings;
using Branevia.Pepe.Business.UI.Gacha;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>The prize wheels' screen (GACHA): its side buttons and its wheels (their spin buttons are the store's, Scenes.Store.cs).</summary>
    public static partial class Scenes
    {
        /// <summary>The wheels of the plainest data (game-items/gacha.json: asset_gacha_city_wheel, asset_gacha_premium_wheel).</summary>
        private static readonly string[] GachaWheels = { "UI/Gacha/gacha_city_wheel", "UI/Gacha/gacha_premium_wheel" };

        /// <summary>
        /// The gacha screen's side buttons, one per wheel (SideButtons), under the region selector that scrolls to a
        /// wheel's button: each item makes its wheel's button (GachaRegionViewModel: the regional and the premium one
        /// alike in blank art), whose tap selects the wheel. The list leaves its items shown as it fills them
        /// (RefreshObjects off), as an item that is hidden drops its wheel and its button. Then the wheels.
        /// </summary>
        private static void GachaUi(SceneContent scene, GameObject ui)
        {
            GameObject gacha = ViewOf<GachaViewModel>(ui);
            GameObject regions = scene.Child(gacha, "Regions", typeof(RectTransform), typeof(ScrollRect), typeof(GachaRegionSelector));
            ListOf(scene, regions, "SideButtons", typeof(GachaSideButtonItemViewModel));
            regions.GetComponentInChildren<CollectionBinding>(true).RefreshObjects = false;
            var item = regions.GetComponentInChildren<GachaSideButtonItemViewModel>(true);
            item.RegionalButton = item.PremiumButton = Prefab<GachaRegionViewModel>(scene, gacha).gameObject;
            foreach (string path in GachaWheels) GachaWheel(scene, Resources.Load<GameObject>(path));
        }

        /// <summary>
        /// A wheel's prefab, blank art with: its animator's states, the one that the wheel's spawner triggers as the wheel
        /// shows, whose end lets the screen spin it (OnGachaInFinished), the one it triggers as another wheel is chosen,
        /// whose end hides it and shows the other (OnGachaOutExit), and the ends of a spin, each leading to the state
        /// where the wheel stands still on its prize; its view model, with the wedges that stand on its turning part, the
        /// spin that turns it, and its prize item views, whose clip's events add the prize to the top bar (CollectHit)
        /// and put it away (CollectAnimationFinished). A wheel kept from an earlier scene_ui has them already.
        /// </summary>
        private static void GachaWheel(SceneContent scene, GameObject wheel)
        {
            if (wheel.GetComponent<GachaWheelViewModel>() != null) return;
            scene.AnimatorState(wheel, "gatcha_in", onExit: "OnGachaInFinished");
            scene.AnimatorState(wheel, "gatcha_out", onExit: "OnGachaOutExit");
            RuntimeAnimatorController controller = wheel.GetComponent<Animator>().runtimeAnimatorController;
            foreach (string end in new[] { "spin_end_01", "spin_end_02", "spin_end_03", "spin_end_04", "spin_end_jackpot" })
            {
                scene.AnimatorState(wheel, end);
                controller.exitTransitions[end] = end == "spin_end_jackpot" ? "prize_jackpot_shake" : "prize_shake";
            }

            wheel.AddComponent<AnimationEventDispatcher>();
            var viewModel = wheel.AddComponent<GachaWheelViewModel>();
            GameObject turning = scene.Child(wheel, "Wheel", typeof(RectTransform), typeof(RadialLayout));
            var wedges = turning.AddComponent<RouletteOptionsBinding>();
            scene.Set(wedges, "_bindingPropertyName", "Wedges");
            scene.Serialized(wedges, 0);
            var roulette = wheel.AddComponent<RouletteBehaviorBinding>();
            scene.Set(roulette, "_bindingPropertyName", "Roulette");
            scene.Set(roulette, "OnSpinEndMethodBinding", "OnSpinEnd");
            scene.Set(roulette, "TargetObject", turning);
            foreach (string field in new[] { "_prize", "_characterPiecePrize" })
            {
                GameObject prize = scene.Child(wheel, field, typeof(RectTransform), typeof(CityPrizeGenericItemViewModel));
                prize.SetActive(false);
                var collect = new AnimationClip { name = "collect", length = 0.1f };
                collect.AddEvent(new AnimationEvent { functionName = "CollectHit", time = collect.length });
                collect.AddEvent(new AnimationEvent { functionName = "CollectAnimationFinished", time = collect.length });
                prize.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { collect } };
                scene.Serialized(prize.GetComponent<CityPrizeGenericItemViewModel>(), 0);
                scene.Set(viewModel, field, prize.GetComponent<CityPrizeGenericItemViewModel>());
                // A character's pieces show on no amount of the top bar.
                if (field == "_characterPiecePrize") prize.GetComponentInChildren<UIRewardFollowReference>(true).Type = UIRewardType.Unknown;
            }
        }
    }
}
