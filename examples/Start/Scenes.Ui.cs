using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.Account;
using Branevia.Pepe.Business.UI.Advertisements;
using Branevia.Pepe.Business.UI.Alliance;
using Branevia.Pepe.Business.UI.Alliance.Joined;
using Branevia.Pepe.Business.UI.Bank;
using Branevia.Pepe.Business.UI.BattleLog;
using Branevia.Pepe.Business.UI.BuildingUpgrade;
using Branevia.Pepe.Business.UI.CharacterEvolution;
using Branevia.Pepe.Business.UI.CharacterLevelUp;
using Branevia.Pepe.Business.UI.CharacterManualClaim;
using Branevia.Pepe.Business.UI.CharacterMission;
using Branevia.Pepe.Business.UI.CharactersCollection;
using Branevia.Pepe.Business.UI.CharacterStats;
using Branevia.Pepe.Business.UI.CharacterStatus;
using Branevia.Pepe.Business.UI.CityBuilding;
using Branevia.Pepe.Business.UI.Common.Dialog;
using Branevia.Pepe.Business.UI.COPPA;
using Branevia.Pepe.Business.UI.EndMatch;
using Branevia.Pepe.Business.UI.EventLeaderboard;
using Branevia.Pepe.Business.UI.Gacha;
using Branevia.Pepe.Business.UI.Gacha.Rewards;
using Branevia.Pepe.Business.UI.Gacha.Rewards.CharacterPieces;
using Branevia.Pepe.Business.UI.GameModes;
using Branevia.Pepe.Business.UI.GameModes.Campaign;
using Branevia.Pepe.Business.UI.Goals;
using Branevia.Pepe.Business.UI.HomeScreen;
using Branevia.Pepe.Business.UI.Inbox;
using Branevia.Pepe.Business.UI.InfoPopup;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Business.UI.Leaderboards.Promotions;
using Branevia.Pepe.Business.UI.Merchandisings;
using Branevia.Pepe.Business.UI.Notifications;
using Branevia.Pepe.Business.UI.PlayerProfile;
using Branevia.Pepe.Business.UI.ResourcesPopup;
using Branevia.Pepe.Business.UI.Rewards;
using Branevia.Pepe.Business.UI.Shop;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Business.UI.Store.V2;
using Branevia.Pepe.Business.UI.TopBar;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Events;
using UnityEngine;
using UnityEngine.UI;
using CratePopupViewModel = Branevia.Pepe.Business.UI.Bank.CratePopupViewModel;

namespace Start
{
    /// <summary>The game's UI in scene_ui: its states, its screens' view models, and the tutorial over them.</summary>
    public static partial class Scenes
    {
        /// <summary>Full screens: a state of this layer replaces the one before (HOME, CITY_BUILDER, ...).</summary>
        private const int Screens = UILayerConstants.LAYER_ZERO;

        /// <summary>The popups over a screen, which the loading screens share: hiding the loading screen clears it.</summary>
        private const int Popups = (int)UILayerEnum.Popups;

        /// <summary>The blockers that cover everything while a request runs (UIManagerUtils.LockUI).</summary>
        private const int Blockers = UILayerConstants.BLOCKER_LOADING_LAYER;

        /// <summary>The layer over all others: errors (the tutorial's error layer), game settings, confirmations.</summary>
        private const int Errors = UILayerConstants.LAYER_SEVEN;

        /// <summary>
        /// Every UI state that the game changes to in scene_ui, each in the layer that the code changes or closes it
        /// in, with the view model (Business/UI) whose OnShow runs for it, null where none of the code's does. A view
        /// model listed for several states is one view shown in all of them.
        /// </summary>
        private static readonly UiRow[] GameUiStates =
        {
            Row(Screens, typeof(HomeWorldButtonsViewModel), "HOME", "CITY_BUILDER"),
            Row(Screens, typeof(TopSettingsMailViewModel), "HOME", "CITY_BUILDER"),
            Row(Screens, typeof(CityBuilderButtonsViewModel), "CITY_BUILDER"),
            Row(Screens, null, "INTRO", "PRANK", "HOME_CITY_TRANSITION", "WAIT_CITY_BUILDER", "BUILDING_PLACEMENT", "SHOP", "COLLECTION_RESUME"),
            Row(Screens, typeof(GachaViewModel), "GACHA"),
            Row(Screens, typeof(CollectionViewModel), "COLLECTION"),
            Row(Screens, typeof(CharacterStatsAttributesViewModel), "COLLECTION_STATS"),
            Row(Screens, typeof(CharacterStatsFooterViewModel), "COLLECTION_STATS"),
            Row(Screens, typeof(CharacterStatsSkillsViewModel), "COLLECTION_STATS"),
            Row(Screens, typeof(CharacterEvolutionViewModel), "CHARACTER_EVOLUTION"),
            Row(Screens, typeof(PrizeCharacterViewModel), "PRIZE_CHARACTER", "COLLECTION_STATS", "CHARACTER_EVOLUTION"),
            Row(Screens, typeof(PrizeCharacterOkViewModel), "PRIZE_CHARACTER"),
            Row(Screens, typeof(PrizeCharacterFooterViewModel), "PRIZE_CHARACTER"),
            Row(Screens, typeof(PrizeCharacterHeaderViewModel), "PRIZE_CHARACTER"),
            Row(Screens, typeof(GoalsViewModel), "DAILY_GOALS", "ACHIEVEMENTS", "EVENT_QUESTS"),
            Row(Screens, typeof(InboxViewModel), "INBOX"),
            Row(Screens, typeof(CompetitiveLeaderboardViewModel), "LEADERBOARDS"),
            Row(Screens, typeof(StoreGroupViewModel), "SHOP_GENERIC"),
            Row(Screens, typeof(ShopBuildingsViewModel), "SHOP_BUILDINGS"),
            Row(Screens, typeof(BankManagerPopupViewModel), "BANK_MANAGER_POPUP"),
            Row(Screens, typeof(BattleViewModel), "PRIZE_BATTLE"),
            Row(Screens, typeof(BattleLogViewModel), "BATTLE_LOG"),
            Row(Screens, typeof(GameModesViewModel), "GAME_MODES"),
            Row(Screens, typeof(CampaignViewModel), "CHAPTERS"),
            Row(Screens, typeof(CampaignCollectionViewModel), "CAMPAIGN", "DAILY_CHALLENGES"),
            Row(Screens, typeof(CampaignActViewModel), "CAMPAIGN", "DAILY_CHALLENGES"),
            Row(Screens, typeof(SetDefendersBankViewModel), "SET_DEFENDERS"),
            Row(Screens, typeof(UIViewModel).Assembly.GetType("Branevia.Pepe.Business.UI.Prank.SetAttackerPrankViewModel", true), "SET_ATTACKERS"),
            Row(Screens, typeof(EndMatchViewModel), "END_MATCH", "END_MATCH_CAMPAIGN", "END_MATCH_COMPETITIVE", "END_MATCH_DAILY_CHALLENGES"),
            Row(Screens, typeof(PlacementConfirmationViewModel), "PLACEMENT_CONFIRMATION"),
            Row(Screens, typeof(BuildingSelectedViewModel), "BUILDING_SELECTED"),
            Row(Screens, typeof(BuildingUpgradeViewModel), "BUILDING_UPGRADE"),
            Row(Screens, typeof(CharacterMissionViewModel), "CHARACTER_MISSIONS"),
            Row(Screens, typeof(AllianceHeaderViewModel), "ALLIANCE_RECOMMENDED", "ALLIANCE_SEARCH", "ALLIANCE_CREATE"),
            Row(Screens, typeof(AllianceRecommendedViewModel), "ALLIANCE_RECOMMENDED"),
            Row(Screens, typeof(AllianceSearchViewModel), "ALLIANCE_SEARCH"),
            Row(Screens, typeof(AllianceCreateViewModel), "ALLIANCE_CREATE"),
            Row(Screens, typeof(AllianceCreatedJoinedPopupViewModel), "ALLIANCE_CREATED"),
            Row(Screens, typeof(JoinedAllianceActivitiesViewModel), "ALLIANCE_JOINED_ACTIVITIES"),

            Row(Popups, null, "LOADING_01", "LOADING_INTRO", "BUY_ENERGY_POPUP", "AUTO_WIN_MESSAGE_POPUP"),
            Row(Popups, typeof(PlayerProfileViewModel), "PLAYER_PROFILE"),
            Row(Popups, typeof(EditPlayerNameViewModel), "EDIT_PLAYER_NAME"),
            Row(Popups, typeof(PlayerTitlesViewModel), "PLAYER_TITLES"),
            Row(Popups, typeof(InsufficientPopupViewModel), "INSUFFICIENT_GEMS"),
            Row(Popups, typeof(StoreRewardsPopupViewModel), "STORE_REWARDS_POPUP", "OLD_STORE_REWARDS_POPUP"),
            Row(Popups, typeof(GenericMessagePopupViewModel), "GENERIC_MESSAGE_POPUP"),
            Row(Popups, typeof(LargeInfoPopupViewModel), "GENERIC_INFO_POPUP_STORE", "GENERIC_INFO_POPUP_CRATE", "GENERIC_INFO_POPUP_BANK_CRATE",
                "GENERIC_INFO_POPUP_MATCHMAKING_CRATE", "GENERIC_INFO_POPUP_GACHA_WHEEL", "GENERIC_INFO_POPUP_ALLIANCE_CRATE", "GENERIC_INFO_POPUP_SOLO_STAR_CRATE"),
            Row(Popups, typeof(FindResourcesPopupViewModel), "FIND_RESOURCES_POPUP"),
            Row(Popups, typeof(FindMultipleResourcesPopupViewModel), "FIND_MULTIPLE_RESOURCES_POPUP"),
            Row(Popups, typeof(InfoRewardsPopupViewModel), "INFO_REWARDS_POPUP"),
            Row(Popups, typeof(LevelUpPopupViewModel), "LEVEL_UP_POPUP"),
            Row(Popups, typeof(CratePopupViewModel), "CRATES_POPUP"),
            Row(Popups, typeof(VideoAdsViewModel), "VIDEOS_ADS_POPUP"),
            Row(Popups, typeof(InterstitialViewModel), "INTERSTITIAL_POPUP"),
            Row(Popups, typeof(ActionDialogViewModel), "YES_NO_DIALOGUE"),
            Row(Popups, typeof(SocialLoginManualConnectViewModel), "MANUAL_CONNECT"),
            Row(Popups, typeof(AreYouSureViewModel), "MANUAL_CONNECT_ARE_YOU_SURE"),
            Row(Popups, typeof(QuitGamePopupViewModel), "QUIT_GAME"),
            Row(Popups, typeof(ConditionsPopupViewModel), "TERMS_PRIVACY"),
            Row(Popups, typeof(RegionUnlockViewModel), "REGION_UNLOCK"),
            Row(Popups, typeof(CharacterManualClaimViewModel), "MANUAL_CLAIM"),
            Row(Popups, typeof(NotEnoughActionPointsViewModel), "NOT_ENOUGH_ACTION_POINTS"),
            Row(Popups, typeof(BankViewModel), "BANK_INFO"),
            Row(Popups, typeof(SkillsDescriptionPopupViewModel), "SKILL_DESCRIPTION_POPUP"),
            Row(Popups, typeof(CharacterLevelUpViewModel), "CHARACTER_LEVEL_UP"),
            Row(Popups, typeof(BattleEnergyViewModel), "OUT_OF_BATTLE_ENERGY"),
            Row(Popups, typeof(LeaderboardInfoPopupTabGroupViewModel), "LEADERBOARDS_INFO_EVENTS", "LEADERBOARDS_INFO_MILESTONES", "LEADERBOARDS_INDIVIDUAL_CONTRIBUTION"),
            Row(Popups, typeof(LeaguePromotionViewModel), "LEADERBOARDS_PROMOTION"),
            Row(Popups, typeof(LeagueDemotionViewModel), "LEADERBOARDS_DEMOTION"),
            Row(Popups, typeof(AllianceSettingsPopupViewModel), "ALLIANCE_SETTINGS"),
            Row(Popups, typeof(AllianceErrorPopupViewModel), "ALLIANCE_ERROR"),
            Row(Popups, typeof(AlliancePlayerInfoViewModel), "ALLIANCE_PLAYER_INFO"),
            Row(Popups, typeof(AllianceKickOutViewModel), "ALLIANCE_KICKOUT"),

            Row(Blockers, null, "BLOCKER", "BLOCKER_LOADING"),

            Row(Errors, typeof(ErrorNotificationViewModel), "ERROR"),
            Row(Errors, null, "MAINTENANCE_POPUP"),
            Row(Errors, typeof(GameSettingsViewModel), "GAME_SETTINGS"),
            Row(Errors, typeof(ConfirmationPopupViewModel), "CONFIRMATION_POPUP"),
            Row(Errors, typeof(NoDefendersViewModel), "NO_DEFENDERS"),
        };

        /// <summary>The components that view models find on their own object (GetComponent), which their views hold.</summary>
        private static readonly Dictionary<Type, Type[]> ViewComponents = new Dictionary<Type, Type[]>
        {
            { typeof(PrizeCharacterViewModel), new[] { typeof(Animator) } },
            { typeof(BankManagerPopupViewModel), new[] { typeof(Animator) } },
            { typeof(EndMatchViewModel), new[] { typeof(EndMatchCameraBehaviour) } },
            { typeof(StoreRewardsPopupViewModel), new[] { typeof(Animator) } },
            { typeof(LargeInfoPopupViewModel), new[] { typeof(Animator) } },
            { typeof(LevelUpPopupViewModel), new[] { typeof(Animator) } },
            { typeof(CratePopupViewModel), new[] { typeof(Animator) } },
        };

        /// <summary>
        /// The errors that the error popup shows (ErrorNotificationViewModel finds an error's configuration by its
        /// behaviour and drops one it has none for): each behaviour that the game raises, but those with a screen of
        /// their own (maintenance, force update, storage, banned, connection lost) and the warnings it only logs.
        /// A configuration's message is shown for an error that is no warning (a plain HTTP error brings none of its own).
        /// </summary>
        private static readonly ErrorTypeConfiguration[] ErrorConfigurations =
        {
            Error(EErrorBehaviour.Message, ECloseOperation.Nothing),
            Error(EErrorBehaviour.AmendableError, ECloseOperation.Nothing, "default_non_critical_error_msg"),
            Error(EErrorBehaviour.RecipeIngredientMissing, ECloseOperation.Nothing),
            Error(EErrorBehaviour.StoreError, ECloseOperation.Nothing),
            Error(EErrorBehaviour.StoreProductUnavailable, ECloseOperation.Nothing),
            Error(EErrorBehaviour.CriticalError, ECloseOperation.ResetGame, "critical_error_message"),
            Error(EErrorBehaviour.NetworkError, ECloseOperation.ResetGame, "critical_error_message"),
            Error(EErrorBehaviour.ExpiredSession, ECloseOperation.ResetGame, "critical_error_message"),
            Error(EErrorBehaviour.BundleError, ECloseOperation.ResetGame, "critical_error_message"),
            Error(EErrorBehaviour.TimeIsUp, ECloseOperation.ReturnToCityBuilder),
            Error(EErrorBehaviour.BattleCrateNotAvailable, ECloseOperation.ReturnToCrateAwardPopup),
            Error(EErrorBehaviour.CrateAlreadyOpened, ECloseOperation.ReturnToCrateAwardPopup),
            Error(EErrorBehaviour.CrateAlreadyStolen, ECloseOperation.ReturnToCrateAwardPopup),
            Error(EErrorBehaviour.CrateUnderAttack, ECloseOperation.ReturnToCrateAwardPopup),
            Error(EErrorBehaviour.RaidInvalidTargets, ECloseOperation.ReturnToMatchmaking),
            Error(EErrorBehaviour.RaidInternalError, ECloseOperation.ReturnToMatchmaking),
        };

        /// <summary>The states of scene_ui in their layers, the views of their view models, and the tutorial.</summary>
        private static void GameUi(SceneContent scene, GameObject ui)
        {
            foreach (IGrouping<int, UiRow> layer in GameUiStates.GroupBy(row => row.Layer))
            {
                scene.Layer(ui, layer.Key, layer.SelectMany(row => row.States).Distinct().ToArray());
            }

            foreach (IGrouping<Type, UiRow> view in GameUiStates.Where(row => row.ViewModel != null).GroupBy(row => row.ViewModel))
            {
                Type[] components = ViewComponents.TryGetValue(view.Key, out Type[] own) ? own.Append(view.Key).ToArray() : new[] { view.Key };
                scene.View(ui, view.Key.Name, view.SelectMany(row => row.States).ToArray(), components);
            }

            // The claimable character's popup: its entry sets it up with the character that the queue announced (OnEnterView).
            scene.AnimatorState(ViewOf<CharacterManualClaimViewModel>(ui), "in", onEnter: "OnEnterView");
            // The unlocked character's screen: once its footer has come in, the pieces' bar fills and the character shows unlocked (FooterInDone).
            scene.AnimatorState(ViewOf<PrizeCharacterFooterViewModel>(ui), "in", onExit: "FooterInDone");
            // The character stats screen's potions, each allocated to the level up by a tap on its row (AllocateOne).
            ListOf(scene, ViewOf<CharacterStatsAttributesViewModel>(ui), "AvailableXpPotions", typeof(CharacterStatsXpPotionViewModel));
            // The level up popup: its rewards and unlocks, each drop an icon; its background, whose tap skips its clip (skip).
            GameObject levelUp = ViewOf<LevelUpPopupViewModel>(ui);
            foreach (string drops in new[] { "LevelUpRewards", "LevelUpUnlocks" }) ListOf(scene, levelUp, drops, typeof(GIItemDropIconViewModel));
            scene.AnimatorState(levelUp, "in");
            scene.AnimatorState(levelUp, "skip");
            scene.Child(levelUp, "Background", typeof(RectTransform), typeof(RewardScreenBackgroundBlocker));
            // The characters' task screen: the character's tasks in its scroll view, and the states that its bound bools
            // enter: the action points' feedback, whose end leaves a collect or a speed-up for the city and shows a start
            // (EndedActionPointsAnimation), and the thin view, whose start scrolls to the task tapped (PopupThinEnter); its
            // close button, back to the city.
            GameObject missions = ViewOf<CharacterMissionViewModel>(ui);
            StateButton(scene, missions, "CloseButton", "CITY_BUILDER");
            ListOf(scene, scene.Child(missions, "Scroll", typeof(RectTransform), typeof(ScrollRect)), "MissionCollection", typeof(CharacterMissionItemViewModel));
            scene.AnimatorState(missions, "in");
            scene.AnimatorState(missions, "ActionFeedback", onExit: "EndedActionPointsAnimation");
            scene.AnimatorState(missions, "ThinView", onEnter: "PopupThinEnter");
            foreach (string property in new[] { "ActionFeedback", "ThinView" })
            {
                var parameter = missions.AddComponent<AnimatorParameterBinding>();
                scene.Set(parameter, "_bindingPropertyName", property);
                scene.Set(parameter, "_parameterName", property);
                scene.Set(parameter, "_parameterType", AnimatorParameterBinding.EParameterType.Boolean);
            }

            var errors = ui.GetComponentInChildren<ErrorNotificationViewModel>(true);
            scene.Set(errors, "_errorConfigurations", ErrorConfigurations.ToList());

            // The tutorial over the screens (NotInContextualTutorialConstraint and the city's input ask it whether a
            // step runs): its arrow, balloon and agents are blank (no tutorial agents in the plainest data).
            GameObject tutorial = scene.Root("Tutorial", typeof(RectTransform), typeof(TutorialManagerV2));
            scene.Serialized(tutorial.GetComponent<TutorialManagerV2>(), 0);
            tutorial.GetComponentInChildren<TutorialArrowView>(true).gameObject.AddComponent<Animator>();
            TutorialOverlay(scene, tutorial);
        }

        /// <summary>
        /// The reward tooltips over the UI, shown with the screens whose rewards a tap shows one of (ShowRewardTooltipMessage:
        /// the goals', the inbox's, the leaderboards', the info popups', a purchase's and a level up's), so that a tooltip
        /// goes with its screen: the group makes each tooltip from its template (RewardTooltipViewModel) below its parent,
        /// one at a time. The template's animator: a tooltip hidden (ShowTooltip off) plays its out, whose end hands it back
        /// to the group (OnStateExit, through the game's StateMachineEventDispatcher); the stand-in's animator has no
        /// conditions, so that is out_up on either side (out_down is the bottom balloon's).
        /// </summary>
        private static void RewardTooltipsUi(SceneContent scene, GameObject ui)
        {
            Type[] screens = { typeof(GoalsViewModel), typeof(InboxViewModel), typeof(CompetitiveLeaderboardViewModel), typeof(LeaguePromotionViewModel),
                typeof(LargeInfoPopupViewModel), typeof(StoreRewardsPopupViewModel), typeof(LevelUpPopupViewModel) };
            string[] states = GameUiStates.Where(row => screens.Contains(row.ViewModel)).SelectMany(row => row.States).ToArray();
            GameObject group = scene.View(ui, "RewardTooltips", states, typeof(RewardTooltipGroupViewModel));
            GameObject template = group.GetComponentInChildren<RewardTooltipViewModel>(true).gameObject;
            var controller = new RuntimeAnimatorController { animationClips = new[] { "in", "out_up" }.Select(state => new AnimationClip { name = state, length = 0.1f }).ToArray() };
            controller.stateBehaviours["out_up"] = new StateMachineBehaviour[] { ScriptableObject.CreateInstance<Branevia.Animation.StateMachineEventDispatcher>() };
            template.AddComponent<Animator>().runtimeAnimatorController = controller;
            var hide = template.AddComponent<AnimatorParameterBinding>();
            scene.Set(hide, "_bindingPropertyName", "ShowTooltip");
            scene.Set(hide, "_parameterName", "out_up");
            scene.Set(hide, "_parameterType", AnimatorParameterBinding.EParameterType.Trigger);
            scene.Set(hide, "_inverseBoolean", true);
        }

        private static UiRow Row(int layer, Type viewModel, params string[] states)
        {
            return new UiRow { Layer = layer, ViewModel = viewModel, States = states };
        }

        private static ErrorTypeConfiguration Error(EErrorBehaviour behaviour, ECloseOperation close, string message = "")
        {
            return new ErrorTypeConfiguration { Behaviour = behaviour, CloseOperation = close, Title = "critical_error_title", Message = message };
        }

        private sealed class UiRow
        {
            public int Layer;
            public Type ViewModel;
            public string[] States;
        }
    }
}
