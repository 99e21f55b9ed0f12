using System;
using Branevia.Pepe.Business.UI.Alliance;
using Branevia.Pepe.Business.UI.Alliance.Joined;
using Branevia.Pepe.Business.UI.BattleLog;
using Branevia.Pepe.Business.UI.CharacterEvolution;
using Branevia.Pepe.Business.UI.CharactersCollection;
using Branevia.Pepe.Business.UI.CharacterStats;
using Branevia.Pepe.Business.UI.CharacterStatus;
using Branevia.Pepe.Business.UI.CityBuilding;
using Branevia.Pepe.Business.UI.Gacha;
using Branevia.Pepe.Business.UI.Gacha.Rewards;
using Branevia.Pepe.Business.UI.GameModes;
using Branevia.Pepe.Business.UI.GameModes.Campaign;
using Branevia.Pepe.Business.UI.Goals;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Business.UI.Leaderboards.Promotions;
using Branevia.Pepe.Business.UI.Notifications;
using Branevia.Pepe.Business.UI.PlayerProfile;
using Branevia.Pepe.Business.UI.ResourcesPopup;
using Branevia.Pepe.Business.UI.Store.V2;
using Branevia.UI.Base.Components;
using UnityEngine;
using UnityEngine.UI;
using CratePopupViewModel = Branevia.Pepe.Business.UI.Bank.CratePopupViewModel;

namespace Start
{
    /// <summary>scene_ui's ways back: the close buttons of the popups whose view models have no close of their own, and the screens' closes and backs.</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The energy shop's popup (BUY_ENERGY_POPUP, which no view model of the code shows) and the player profile's, each
        /// with a close button that closes the popups' layer; the error popup's, which tells its view model
        /// (OnCloseErrorPopup: its close operation and the error's callback) and closes the errors' layer; the
        /// leaderboards' close, back to the home world they came from, as the other screens' closes that no view model of
        /// theirs has: the store's (whose back, in a store link's session, leads back to where the link was followed), the
        /// gacha's, the collection's, the goals', the game modes', the campaign's, the battle screen's, the battle log's,
        /// the set-attackers screen's (leaving it cancels the stage), the selected building's and the alliance's screens';
        /// the character's stats back to the collection and its tune-up back to the stats; the league demotion's popup
        /// (whose hiding leads on to the leaderboards), the find-resources popups', the alliance member's info's, the
        /// bank's info's (BANK_INFO, over the city) and the skill description popup's close,
        /// the confirmation popup's cancel, which closes its layer; the crate popup's close (CratePopupViewModel.Close:
        /// once a crate is opened, on to where it came from).
        /// </summary>
        private static void ClosesUi(SceneContent scene, GameObject ui)
        {
            LayerCloseButton(scene, scene.View(ui, "BuyEnergyPopup", new[] { "BUY_ENERGY_POPUP" }), Popups);
            LayerCloseButton(scene, ViewOf<PlayerProfileViewModel>(ui), Popups);
            GameObject error = ViewOf<ErrorNotificationViewModel>(ui);
            LayerCloseButton(scene, error, Errors, typeof(Button)).GetComponent<Button>().onClick.AddListener(error.GetComponent<ErrorNotificationViewModel>().OnCloseErrorPopup);
            foreach (GameObject screen in new[]
            {
                ViewOf<CompetitiveLeaderboardViewModel>(ui), ViewOf<StoreGroupViewModel>(ui), ViewOf<GachaViewModel>(ui), ViewOf<CollectionViewModel>(ui),
                ViewOf<GoalsViewModel>(ui), ViewOf<GameModesViewModel>(ui), ViewOf<CampaignCollectionViewModel>(ui), ViewOf<BattleViewModel>(ui),
                ViewOf<BattleLogViewModel>(ui), ui.transform.Find("SetAttackerPrankViewModel").gameObject, ViewOf<BuildingSelectedViewModel>(ui),
                ViewOf<AllianceHeaderViewModel>(ui), ViewOf<JoinedAllianceActivitiesViewModel>(ui)
            })
            {
                CloseButton(scene, screen);
            }

            StateButton(scene, ViewOf<CharacterStatsAttributesViewModel>(ui), "BackButton", "COLLECTION");
            StateButton(scene, ViewOf<CharacterEvolutionViewModel>(ui), "BackButton", "COLLECTION_STATS");
            foreach (GameObject popup in new[]
            {
                ViewOf<LeagueDemotionViewModel>(ui), ViewOf<FindResourcesPopupViewModel>(ui), ViewOf<FindMultipleResourcesPopupViewModel>(ui),
                ViewOf<AlliancePlayerInfoViewModel>(ui), ui.transform.Find("BankViewModel").gameObject, ViewOf<SkillsDescriptionPopupViewModel>(ui)
            })
            {
                LayerCloseButton(scene, popup, Popups);
            }

            LayerCloseButton(scene, ViewOf<ConfirmationPopupViewModel>(ui), Errors);
            GameObject crates = ViewOf<CratePopupViewModel>(ui);
            scene.Child(crates, "CloseButton", typeof(RectTransform), typeof(Button)).GetComponent<Button>().onClick.AddListener(crates.GetComponent<CratePopupViewModel>().Close);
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
