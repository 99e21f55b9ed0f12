using System.Linq;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.BuildingUpgrade;
using Branevia.Pepe.Business.UI.CityBuilding;
using Branevia.Pepe.Business.UI.Gacha;
using Branevia.Pepe.Business.UI.Goals;
using Branevia.Pepe.Business.UI.InfoPopup;
using Branevia.Pepe.Business.UI.Materials;
using Branevia.Pepe.Business.UI.Shop;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Business.UI.Store.V2;
using Branevia.Pepe.Common.MVVM.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>The scene content of the store, the buildings shop and the prize wheel (their home screen slots are the hub's, Scenes.Bank.cs).</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The store's tabs and cards, which the store fills from its stores and the selected store's products; the
        /// cards' change of store, whose clip's event shows the new store's cards (AnimatorChangeDataDone); the
        /// rewards of a purchase, and those of a reward given with its drops.
        /// </summary>
        private static void StoreUi(SceneContent scene, GameObject ui)
        {
            GameObject store = ViewOf<StoreGroupViewModel>(ui);
            ListOf(scene, store.GetComponentInChildren<StoreTabGroupViewModel>(true).gameObject, "StoreTabs", typeof(StoreTabViewModel));
            GameObject cards = store.GetComponentInChildren<StoreCardGroupViewModel>(true).gameObject;
            ListOf(scene, cards, "StoreCards", typeof(StoreCardViewModel));
            var change = new AnimationClip { name = "change_data", length = 0.1f };
            change.AddEvent(new AnimationEvent { functionName = "AnimatorChangeDataDone", time = change.length });
            cards.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "in" }, change } };
            var trigger = cards.AddComponent<Branevia.Pepe.Common.MVVM.AnimatorParameterBinding>();
            scene.Set(trigger, "_bindingPropertyName", "AnimatorTriggerChangeData");
            scene.Set(trigger, "_parameterName", "change_data");
            // What a purchase gave, shown over the store one reward after another (each reward's reveal).
            GameObject purchased = scene.View(ui, "StorePurchasedItems", new[] { "STORE_REWARDS_POPUP" }, typeof(Animator), typeof(StorePurchasedItemGroupViewModel));
            ListOf(scene, purchased, "OtherRewards", typeof(StorePurchasedMaterialViewModel));
            purchased.GetComponentInChildren<StorePurchasedMaterialViewModel>(true).gameObject.AddComponent<Animator>();
            // Its background, whose tap skips the reward being revealed.
            scene.Child(purchased, "Background", typeof(RectTransform), typeof(Branevia.Pepe.Business.UI.Rewards.RewardScreenBackgroundBlocker));
            // The rewards popup of a reward given with its drops (a watched ad's, home's quest's; also over a purchase): each
            // drop a card (the item prefabs, blank art with the card's scripts) on a point of its grid of five, and the
            // scrolled element, cloned for more, in its scroll view. A card's clip, played as it shows, ends as its reward
            // reaches the top bar (CollectHit), which then counts it in.
            var rewards = ui.GetComponentInChildren<StoreRewardsPopupViewModel>(true);
            GameObject scroll = scene.Child(rewards.gameObject, "Rewards", typeof(RectTransform), typeof(ScrollRect));
            scene.Set(rewards, "_scrollableRewardsElement", scene.Child(scroll, "RewardPoint", typeof(RectTransform)).GetComponent<RectTransform>());
            scene.Set(rewards, "_rewardGridUnder5", Enumerable.Range(0, 5).Select(i => scene.Child(scroll, "GridPoint" + i, typeof(RectTransform)).GetComponent<RectTransform>()).ToArray());
            foreach (string field in new[] { "_itemPrefab", "_rareItemPrefab" })
            {
                var card = Resources.Load<GameObject>("blank/" + rewards.name + "/" + field);
                if (card.GetComponent<CrateRewardItemViewModel>() != null) continue;
                card.AddComponent<CrateRewardItemViewModel>().gameObject.AddComponent<UIRewardCard>().gameObject.AddComponent<UIRewardFollowReference>();
                var hit = new AnimationClip { name = "in", length = 0.1f };
                hit.AddEvent(new AnimationEvent { functionName = "CollectHit", time = hit.length });
                card.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { hit } };
            }
        }

        /// <summary>
        /// The info popups' rewards (GENERIC_INFO_POPUP_*: the store card's, the wheel's and the crates' info buttons), each
        /// list as the popup fills it from the reward's info: the guaranteed, the possible and the jackpot ones, each reward
        /// an item (RewardViewModel), and their odds, a group each (RewardChanceGroupViewModel). No reward's info that the
        /// server sends has rewards of which one is given (OneGuaranteedRewards).
        /// </summary>
        private static void InfoPopupUi(SceneContent scene, GameObject ui)
        {
            GameObject popup = ViewOf<LargeInfoPopupViewModel>(ui);
            foreach (string list in new[] { "GuaranteedRewards", "PossibleRewards", "JackpotRewards" }) ListOf(scene, popup, list, typeof(RewardViewModel));
            ListOf(scene, popup, "RewardOdds", typeof(RewardChanceGroupViewModel));
        }

        /// <summary>
        /// The buildings shop's list, which the screen fills as its entry's clip ends and as its change of data ends
        /// (AnimatorChangeDataDone); its region tabs, one per region (region_city), each a toggle of the tabs' group whose
        /// change starts the list's change of data; the city's shop button, which opens it, and its close button, back to
        /// the city; the building upgrade screen's close; the cards' and the upgrade screen's rows.
        /// </summary>
        private static void ShopBuildingsUi(SceneContent scene, GameObject ui)
        {
            GameObject shop = ViewOf<ShopBuildingsViewModel>(ui);
            ListOf(scene, shop, "Buildings", typeof(ShopBuildingItemViewModel));
            scene.AnimatorState(shop, "in", onExit: "AnimatorChangeDataDone");
            scene.AnimatorState(shop, "change_data", onExit: "AnimatorChangeDataDone");
            GameObject regions = scene.Child(shop, "Regions", typeof(RectTransform), typeof(ToggleGroup));
            var region = scene.Child(regions, "region_city", typeof(RectTransform)).AddComponent<ShopBuildingsRegionItemViewModel>();
            scene.Set(region, "_regionId", "region_city");
            scene.Serialized(region, 0);
            var tab = region.GetComponentInChildren<ManualFeedbackToggle>(true);
            tab.group = regions.GetComponent<ToggleGroup>();
            tab.onValueChanged.AddListener(on => shop.GetComponent<Animator>().SetTrigger("change_data"));
            StateButton(scene, ViewOf<CityBuilderButtonsViewModel>(ui), "ShopButton", "SHOP_BUILDINGS");
            StateButton(scene, shop, "CloseButton", "CITY_BUILDER");
            // The building upgrade screen's close, back to the home world that the player came from.
            scene.Serialized(scene.Child(ViewOf<BuildingUpgradeViewModel>(ui), "CloseButton", typeof(RectTransform)).AddComponent<ButtonBackCloseViewModel>(), 0);
            // A card's cost rows; the upgrade screen's level rows (the views of its row helper, one for each of the
            // screen's ten upgrade entries), its residents and its cost rows.
            ListOf(scene, shop.GetComponentInChildren<ShopBuildingItemViewModel>(true).gameObject, "MaterialList", typeof(MaterialRequirementItemViewModel));
            GameObject upgrade = ViewOf<BuildingUpgradeViewModel>(ui);
            GameObject levels = upgrade.GetComponentInChildren<StaticViewModelsHelper>(true).gameObject;
            for (int i = 0; i < 10; i++) scene.Serialized(scene.Child(levels, "Level" + i, typeof(RectTransform), typeof(BuildingUpgradeItemViewModel)).GetComponent<BuildingUpgradeItemViewModel>(), 0);
            ListOf(scene, upgrade, "ResidentsList", typeof(BuildingUpgradeCharacterTazoViewModel));
            ListOf(scene, upgrade, "RequiredItemsForUpgrading", typeof(MaterialRequirementItemViewModel));
        }

        /// <summary>A button of a view whose tap changes the UI to the state (the game's PepeChangeStateComponent).</summary>
        private static void StateButton(SceneContent scene, GameObject view, string name, string state)
        {
            scene.Set(scene.Child(view, name, typeof(RectTransform), typeof(PepeChangeStateComponent)).GetComponent<PepeChangeStateComponent>(), "_state", state);
        }

        /// <summary>The gacha screen's spin button prefabs: blank art with the spin button's view model (its wheels: Scenes.Gacha.cs).</summary>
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
