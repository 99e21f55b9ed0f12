using System;
using System.Linq;
using System.Reflection;
using Branevia.Pepe.Business.Gameplay.HomeScreen;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Alliance;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Bank;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Battle;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Data;
using Branevia.Pepe.Business.Gameplay.HomeScreen.EventCampaign;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Gacha;
using Branevia.Pepe.Business.Gameplay.HomeScreen.MarvinInvasion;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Prototype;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Shop;
using Branevia.Pepe.Business.Gameplay.HomeScreen.VideoAds;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.Bank;
using Branevia.Pepe.Business.UI.CharacterTazo;
using Branevia.Pepe.Business.UI.Gacha.Rewards;
using Branevia.Pepe.Common.Util;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>The hub's slots: the item of the home screen each one stands for, and its slot.</summary>
        private static readonly Tuple<EHomeScreenItemType, Type>[] HubSlots =
        {
            Tuple.Create(EHomeScreenItemType.Alliance, typeof(HomeScreenAllianceSlot)),
            Tuple.Create(EHomeScreenItemType.Battle, typeof(HomeScreenBattleSlot)),
            Tuple.Create(EHomeScreenItemType.Bank, typeof(HomeScreenBankSlot)),
            Tuple.Create(EHomeScreenItemType.EventCarousel, typeof(HomeScreenEventCarouselSlot)),
            Tuple.Create(EHomeScreenItemType.MarvinInvasion, typeof(HomeScreenMarvinInvasionSlot)),
            Tuple.Create(EHomeScreenItemType.Store, typeof(HomeScreenShopSlot)),
            Tuple.Create(EHomeScreenItemType.Wheel, typeof(HomeScreenGachaSlot)),
            Tuple.Create(EHomeScreenItemType.VideoAds, typeof(HomeScreenVideoAdsSlot)),
            Tuple.Create(EHomeScreenItemType.EventCampaign, typeof(HomeScreenEventCampaignSlot))
        };

        /// <summary>The defender slots of SET_DEFENDERS, as many as a team's most defenders (the plainest battle configuration's).</summary>
        private const int DefenderSlots = 3;

        /// <summary>
        /// The bank's screens in scene_ui: the defender slots that SET_DEFENDERS fills from its list of characters, the
        /// bank cards of the bank manager and of the crate popup, their animators' states that the code waits for, BANK_INFO's defenders.
        /// </summary>
        private static void BankUi(SceneContent scene, GameObject ui)
        {
            GameObject manager = ViewOf<BankManagerPopupViewModel>(ui);
            ListOf(scene, manager, "BanksList", typeof(Branevia.Pepe.Business.UI.Gacha.Rewards.CratePopupItemViewModel));
            // Its battle log button (the badge of TextNotificationBattleLog), which opens the battle log, and its close
            // button, back to the home world it came from.
            StateButton(scene, manager, "BattleLogButton", "BATTLE_LOG");
            CloseButton(scene, manager);
            // The crate that a bank card opens goes to the centre; once there (the end of the animator's state that
            // the open triggers), its rewards drop, then the popup collects them.
            scene.AnimatorState(manager, "crate_to_idle");
            scene.AnimatorState(manager, "open_crate", onExit: "AnimatorReadyToPop");
            scene.AnimatorState(manager, "collect");
            // The crate popup: its bank cards and the same open. A bank card's call sends the crate off with the state
            // End of its model's animator (the plainest data's crate, bank.json's asset_crate_wood_model), whose end
            // hands it on to the bank's defenders (OnCrateMoveCompleted).
            GameObject popup = ViewOf<Branevia.Pepe.Business.UI.Bank.CratePopupViewModel>(ui);
            ListOf(scene, popup, "BanksList", typeof(Branevia.Pepe.Business.UI.Gacha.Rewards.CratePopupItemViewModel));
            scene.AnimatorState(popup, "in");
            scene.AnimatorState(popup, "open_crate", onExit: "AnimatorReadyToPop");
            scene.AnimatorState(popup, "collect");
            // The rewards of a crate that either opens drop as cards (the reward prefabs, blank art with the card's scripts)
            // on the points of its reward grid, five as the store's. A card's clip, played as it
            // shows, ends as its reward reaches the top bar (CollectHit), which then counts it in.
            foreach (Component view in new Component[] { manager.GetComponent<BankManagerPopupViewModel>(), popup.GetComponent<CratePopupBaseViewModel>() })
            {
                scene.Set(view, "_rewardGrid", Enumerable.Range(0, 5).Select(i => (RectTransform)scene.Child(view.gameObject, "RewardPoint" + i, typeof(RectTransform)).transform).ToArray());
                foreach (string field in new[] { "_itemPrefab", "_rareItemPrefab" })
                {
                    var card = Resources.Load<GameObject>("blank/" + view.name + "/" + field);
                    if (card.GetComponent<CrateRewardItemViewModel>() != null) continue;
                    card.AddComponent<CrateRewardItemViewModel>().gameObject.AddComponent<UIRewardCard>().gameObject.AddComponent<UIRewardFollowReference>();
                    var hit = new AnimationClip { name = "in", length = 0.1f };
                    hit.AddEvent(new AnimationEvent { functionName = "CollectHit", time = hit.length });
                    card.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { hit } };
                }
            }
            var crate = Resources.Load<GameObject>("prefabs/crates/crate_wood");
            if (crate.GetComponent<Animator>().runtimeAnimatorController == null)
            {
                scene.AnimatorState(crate, "Idle");
                scene.AnimatorState(crate, "End", onExit: "OnCrateMoveCompleted");
            }
            var defenders = ui.GetComponentInChildren<SetDefendersBankViewModel>(true);
            var entries = new DefenderButtonViewModel[DefenderSlots];
            for (int i = 0; i < entries.Length; i++)
            {
                entries[i] = scene.Child(defenders.gameObject, "Defender" + i, typeof(RectTransform), typeof(DefenderButtonViewModel)).GetComponent<DefenderButtonViewModel>();
                scene.Serialized(entries[i], 1);
            }

            scene.Set(defenders, "_defenderEntries", entries);
            CharacterList(scene, defenders.gameObject);
            // SET_DEFENDERS' close button, which leaves the crate undefended.
            CloseButton(scene, defenders.gameObject);
            // BANK_INFO's defenders (over the city), each a character that a tap selects in the city. The list empties as
            // the popup hides (CollectionBinding), so each show sets the defenders again, the same ones too.
            GameObject bankInfo = ui.transform.Find("BankViewModel").gameObject;
            ListOf(scene, bankInfo, "DefenderList", typeof(TappableCharacterTazoViewModel));
            scene.Set(bankInfo.GetComponent<BankViewModel>(), "_ignoreSameDefendersCheck", true);
        }

        /// <summary>A screen's close button (ButtonBackCloseViewModel), back to the home world it came from.</summary>
        private static void CloseButton(SceneContent scene, GameObject screen)
        {
            scene.Serialized(scene.Child(screen, "CloseButton", typeof(RectTransform), typeof(ButtonBackCloseViewModel)).GetComponent<ButtonBackCloseViewModel>(), 0);
        }

        /// <summary>
        /// The home screen's hub: a slot for each of its items, standing where the item's model goes once the
        /// preloader has it (its HomeScreenItemLoader, with the ghost shown until then and the collider that a tap
        /// hits), and the input that pans the hub's camera between its ends and taps the slots.
        /// </summary>
        private static void HomeScreenHub(SceneContent scene, GameObject camera)
        {
            GameObject hub = scene.Root("Hub");
            foreach (Tuple<EHomeScreenItemType, Type> item in HubSlots)
            {
                GameObject slot = scene.Child(hub, item.Item1 + "Slot", typeof(BoxCollider), item.Item2, typeof(HomeScreenItemLoader));
                var loader = slot.GetComponent<HomeScreenItemLoader>();
                scene.Set(loader, "_itemType", item.Item1);
                scene.Set(loader, "_collider", slot.GetComponent<BoxCollider>());
                scene.Set(loader, "_ghost", scene.Child(slot, "Ghost"));
                scene.Serialized(slot.GetComponent(item.Item2), 0);
            }

            // The video ads slot's message where no ad is loaded: the keys of the ads popup's own message of a failed load.
            object noVideo = new MessageBoxHelper();
            foreach (var (field, key) in new[] { ("_dialogueTitleLocKey", "videoads_popup_title"), ("_msgLocKey", "videoads_popup_load_failed") })
                typeof(MessageBoxHelper).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(noVideo, key);
            scene.Set(hub.GetComponentInChildren<HomeScreenVideoAdsSlot>(true), "_messageBoxHelper", noVideo);

            GameObject input = scene.Root("HubInput", typeof(HomeScreenInputManager));
            var inputManager = input.GetComponent<HomeScreenInputManager>();
            scene.Set(inputManager, "_homeScreenCamera", camera.GetComponent<Camera>());
            scene.Set(inputManager, "_cameraParent", scene.Child(input, "CameraParent").transform);
            scene.Set(inputManager, "_minPosTransform", scene.Child(input, "MinPos").transform);
            scene.Set(inputManager, "_maxPosTransform", scene.Child(input, "MaxPos").transform);
            scene.Set(inputManager, "_delayAndDistanceCurve", AnimationCurve.Linear(0, 0, 1, 1));
            scene.Serialized(inputManager, 0);
        }
    }
}
