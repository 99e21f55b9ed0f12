/*
 * String keys for UI states, grouped by feature under section comments that only aid reading and
 * have no effect on lookup. Callers pass them to UIManager.ChangeState, as UIStateResolver and
 * UIViewModel do, or test the current state with UIManagerUtils.IsAtUIState, so the string value
 * is what matters, not the constant's name. Because these are const, any assembly that references
 * them copies the string at compile time and keeps the old text until it is rebuilt. Two constants
 * can share one value, and then both name the same state and the same panel.
 */
namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// Dictionary with all UI states.
    /// Since the UI states are accessed through strings these constants are used avoid typos.
    /// IMPORTANT: The value of these constants should be the same as the name of the prefab of the panel the 
    /// state will show
    /// </summary>
    public class UIStateConstants
    {

        //Reserved
        public const string EVENT_QUESTS = "EVENT_QUESTS";
        /// <summary>
        /// In most entries the value repeats the constant's name; where it does not, as with
        /// FORCE_CLIENT_UPDATE and ACTION_DIALOGUE, the prefab has to be named after the value.
        /// </summary>
        public const string NON_CRITICAL_ERROR = "NON_CRITICAL_ERROR";
        public const string SKILL_DESCRIPTION_POPUP = "SKILL_DESCRIPTION_POPUP";
        public const string NONE = "NONE";
        public const string ERROR = "ERROR";
        public const string LOADING_ERROR = "LOADING_ERROR";
        public const string STORAGE_ERROR = "STORAGE_ERROR";
        public const string MAINTENANCE_POPUP = "MAINTENANCE_POPUP";
        public const string LOADING_MAINTENANCE_POPUP = "LOADING_MAINTENANCE_POPUP";
        /// <summary>
        /// Holds the same string as FORCE_UPDATE further down, so both constants select one state;
        /// they cannot both be case labels in one switch, since C# rejects duplicate case values,
        /// and changing only one of them would split them into two states.
        /// </summary>
        public const string FORCE_CLIENT_UPDATE = "FORCE_UPDATE";
        public const string MISSION_BUILD = "MISSION_BUILD";
        public const string CHARACTER_MISSIONS = "CHARACTER_MISSIONS";
        public const string COLLECTION_STATS = "COLLECTION_STATS";
        public const string MANUAL_CLAIM = "MANUAL_CLAIM";
        public const string SET_DEFENDERS = "SET_DEFENDERS";
        public const string CRATES_POPUP = "CRATES_POPUP";
        public const string BANK_MANAGER_POPUP = "BANK_MANAGER_POPUP";
        /// <summary>
        /// UIStateResolver.GotoGacha enters this state right after selecting a gacha on
        /// GachaFacade, so the selection is already made when the state begins.
        /// </summary>
        public const string GACHA = "GACHA";
        public const string PRIZE_CHARACTER = "PRIZE_CHARACTER";
        public const string PRIZE_BATTLE = "PRIZE_BATTLE";
        public const string PRIZE_MATERIAL = "PRIZE_MATERIAL";
        public const string PRIZE_CRATE = "PRIZE_CRATE";
        public const string PRIZE_JACKPOT = "PRIZE_JACKPOT";
        public const string DAILY_GOALS = "DAILY_GOALS";
        public const string COLLECTION = "COLLECTION";
        public const string ACHIEVEMENTS = "ACHIEVEMENTS";
        public const string BATTLE_LOG = "BATTLE_LOG";
        /// <summary>
        /// UIStateResolver enters this state for both character and building items found in the
        /// city; for a bank building, BANK_INFO is entered after it.
        /// </summary>
        public const string CITY_BUILDER = "CITY_BUILDER";
        public const string HOME = "HOME";
        public const string HOME_CITY_TRANSITION = "HOME_CITY_TRANSITION";
        public const string COLLECTION_RESUME = "COLLECTION_RESUME";
        /// <summary>
        /// Entered by UIViewModel whenever an OnRequestCharacterLevelUpPopup message arrives; the
        /// message's ItemId is not passed along with the state change.
        /// </summary>
        public const string CHARACTER_LEVEL_UP = "CHARACTER_LEVEL_UP";
        public const string LEVEL_UP_POPUP = "LEVEL_UP_POPUP";
        public const string PRANK = "PRANK";
        public const string PRANK_TIME = "PRANK_TIME";
        /// <summary>
        /// UIViewModel checks every frame whether this is the current state and sets
        /// NoLoadingScreen to the opposite, so changing this value changes what that binding
        /// reports.
        /// </summary>
        public const string LOADING_01 = "LOADING_01";
        public const string NO_DEFENDERS = "NO_DEFENDERS";
        public const string SET_ATTACKERS = "SET_ATTACKERS";
        public const string BUY_ENERGY_POPUP = "BUY_ENERGY_POPUP";
        public const string NOT_ENOUGH_ACTION_POINTS = "NOT_ENOUGH_ACTION_POINTS";
        public const string BUILDING_UPGRADE = "BUILDING_UPGRADE";
        public const string CHARACTER_EVOLUTION = "CHARACTER_EVOLUTION";
        public const string BLOCKER_LOADING = "BLOCKER_LOADING";
        public const string RECOVER_ACCOUNT = "RECOVER_ACCOUNT";
        /// <summary>
        /// Entered only from the building branch of UIStateResolver.GoToCityEntityDialog, after
        /// BankFacade.SelectBank, and only for items that are PlayerItemBuildingBank.
        /// </summary>
        public const string BANK_INFO = "BANK_INFO";
        public const string NO_INTERNET_POPUP = "NO_INTERNET_POPUP";
        public const string AGE_SELECTION = "AGE_SELECTION";
        public const string TOO_YOUNG = "TOO_YOUNG";
        public const string TERMS_PRIVACY = "TERMS_PRIVACY";
        public const string BUILDING_PLACEMENT = "BUILDING_PLACEMENT";
        public const string PLACEMENT_CONFIRMATION = "PLACEMENT_CONFIRMATION";
        public const string BUILDING_SELECTED = "BUILDING_SELECTED";
        /// <summary>
        /// These five values differ only by suffix; each one is a separate state and needs its own
        /// prefab of exactly that name.
        /// </summary>
        public const string FADE_CIRCLE = "FADE_CIRCLE";
        public const string FADE_TOP_DOWN = "FADE_TOP_DOWN";
        public const string FADE_DOWN_TOP = "FADE_DOWN_TOP";
        public const string FADE_LEFT_RIGHT = "FADE_LEFT_RIGHT";
        public const string FADE_RIGHT_LEFT = "FADE_RIGHT_LEFT";
        public const string SHOP = "SHOP";
        /// <summary>
        /// Both GoToStore overloads enter this state with a UIContext whose "context" entry is the
        /// enum name of the store identifier, after selecting that store on ShopFacade.
        /// </summary>
        public const string SHOP_GENERIC = "SHOP_GENERIC";
        public const string SHOP_BUILDINGS = "SHOP_BUILDINGS";
        public const string INSUFFICIENT_GEMS = "INSUFFICIENT_GEMS";
        public const string CONFIRMATION_POPUP = "CONFIRMATION_POPUP";
        public const string END_MATCH = "END_MATCH";
        public const string END_MATCH_CAMPAIGN = "END_MATCH_CAMPAIGN";
        public const string END_MATCH_COMPETITIVE = "END_MATCH_COMPETITIVE";
        public const string END_MATCH_DAILY_CHALLENGES = "END_MATCH_DAILY_CHALLENGES";
        public const string FIND_RESOURCES_POPUP = "FIND_RESOURCES_POPUP";
        public const string FIND_MULTIPLE_RESOURCES_POPUP = "FIND_MULTIPLE_RESOURCES_POPUP";
        public const string INTRO = "INTRO";
        public const string CONNECTION_LOADING = "CONNECTION_LOADING";
        public const string CHARACTER_SELECTED = "CHARACTER_SELECTED";
        public const string CRATES_REWARD = "CRATES_REWARD";
        public const string LEVEL_UP_CONGRATS = "LEVEL_UP_CONGRATS";
        public const string REGION_UNLOCK = "REGION_UNLOCK";
        public const string GATCHA_INFO = "GATCHA_INFO";
        public const string ARE_YOU_SURE = "ARE_YOU_SURE";
        public const string CHOOSE_YOUR_NAME_POPUP = "CHOOSE_YOUR_NAME_POPUP";
        /// <summary>
        /// NO_OVERLAY and OVERLAY, like NO_BLOCKER and BLOCKER below, are distinct strings, so each
        /// pair is two separate states rather than one state with a flag.
        /// </summary>
        public const string NO_OVERLAY = "NO_OVERLAY";
        public const string OVERLAY = "OVERLAY";
        public const string NO_BLOCKER = "NO_BLOCKER";
        public const string BLOCKER = "BLOCKER";
        /// <summary>
        /// Entered from UIViewModel.OnGameSettingsPressed with no extra context.
        /// </summary>
        public const string GAME_SETTINGS = "GAME_SETTINGS";
        public const string GAME_PAUSED = "GAME_PAUSED";
        public const string QUIT_BATTLE = "QUIT_BATTLE"; 
        public const string LOADING_ROADRUNNER = "LOADING_ROADRUNNER";
        public const string QUIT_GAME = "QUIT_GAME";
        public const string LOADING_INTRO = "LOADING_INTRO";

        //ALLIANCES
        public const string ALLIANCE_CREATED = "ALLIANCE_CREATED";
        public const string ALLIANCE_ERROR = "ALLIANCE_ERROR";
        public const string ALLIANCE_SETTINGS = "ALLIANCE_SETTINGS";
        public const string ALLIANCE_CREATE = "ALLIANCE_CREATE";
        public const string ALLIANCE_RECOMMENDED = "ALLIANCE_RECOMMENDED";

        public const string ALLIANCE_JOINED_ACTIVITIES = "ALLIANCE_JOINED_ACTIVITIES";
        public const string ALLIANCE_JOINED_DETAILS = "ALLIANCE_JOINED_DETAILS";
        public const string ALLIANCE_CRATE_INFO_SHORT = "ALLIANCE_CRATE_INFO_SHORT";
        public const string ALLIANCE_CRATE_INFO = "ALLIANCE_CRATE_INFO";
        public const string ALLIANCE_SEARCH = "ALLIANCE_SEARCH";
        /// <summary>
        /// The constant's name and value differ; the state lookup and the matching prefab go by the
        /// value YES_NO_DIALOGUE, not by the name ACTION_DIALOGUE.
        /// </summary>
        public const string ACTION_DIALOGUE = "YES_NO_DIALOGUE";
        public const string INTERSTITIAL_POPUP = "INTERSTITIAL_POPUP";
        public const string ALLIANCE_PLAYER_INFO = "ALLIANCE_PLAYER_INFO";

        public const string ALLIANCE_KICKOUT = "ALLIANCE_KICKOUT";
        public const string ALLIANCE_KICK_FEEDBACK = "ALLIANCE_KICK_FEEDBACK";


        public const string GAME_MODES = "GAME_MODES";

        
        //Campaign
        public const string CHAPTERS = "CHAPTERS";
        public const string CAMPAIGN = "CAMPAIGN";

        //FORCE UPDATE
        public const string FORCE_UPDATE = "FORCE_UPDATE";
        public const string MANUAL_CONNECT = "MANUAL_CONNECT";
        public const string MANUAL_CONNECT_ARE_YOU_SURE = "MANUAL_CONNECT_ARE_YOU_SURE";

        //COMP BATTLE
        public const string TEAM_CHARACTERS_SELECTION = "TEAM_CHARACTERS_SELECTION";

        // GameCenter
        public const string ACCOUNT_BIND_ERROR = "ACCOUNT_BIND_ERROR";
        public const string CONNECT_GAMECENTER = "CONNECT_GAMECENTER";

        // Inbox
        public const string INBOX = "INBOX";
        public const string LEADERBOARDS = "LEADERBOARDS";
        public const string LEADERBOARDS_PROMOTION = "LEADERBOARDS_PROMOTION";
        public const string LEADERBOARDS_DEMOTION = "LEADERBOARDS_DEMOTION";
        public const string LEADERBOARDS_INFO = "LEADERBOARDS_INFO";

        // Leaderboards indiv contrib
        public const string LEADERBOARDS_INDIVIDUAL_CONTRIBUTION = "LEADERBOARDS_INDIVIDUAL_CONTRIBUTION";

        // GENERIC INFO POPUPS
        public const string GENERIC_INFO_POPUP_STORE = "GENERIC_INFO_POPUP_STORE";
        public const string GENERIC_INFO_POPUP_CRATE = "GENERIC_INFO_POPUP_CRATE";
        public const string GENERIC_INFO_POPUP_BANK_CRATE = "GENERIC_INFO_POPUP_BANK_CRATE";
        public const string GENERIC_INFO_POPUP_MATCHMAKING_CRATE = "GENERIC_INFO_POPUP_MATCHMAKING_CRATE";
        public const string GENERIC_INFO_POPUP_GACHA_WHEEL = "GENERIC_INFO_POPUP_GACHA_WHEEL";
        public const string GENERIC_INFO_POPUP_ALLIANCE_CRATE = "GENERIC_INFO_POPUP_ALLIANCE_CRATE";
        public const string GENERIC_INFO_POPUP_SOLO_STAR_CRATE = "GENERIC_INFO_POPUP_SOLO_STAR_CRATE";

        // quests/ads
        public const string VIDEOS_ADS_POPUP = "VIDEOS_ADS_POPUP";
        public const string QUESTS_CLAIM_BLOCKER = "QUESTS_CLAIM_BLOCKER";

        // GenericTooltips
        public const string GENERIC_MESSAGE_POPUP = "GENERIC_MESSAGE_POPUP";

        public const string OUT_OF_BATTLE_ENERGY = "OUT_OF_BATTLE_ENERGY";

        public const string CONNECTION_LOST = "CONNECTION_LOST";

        //MAIN NAVIGATION
        public const string DAILY_CHALLENGES = "DAILY_CHALLENGES";

        //REWARDS

        public const string OLD_STORE_REWARDS_POPUP = "OLD_STORE_REWARDS_POPUP";
        public const string STORE_REWARDS_POPUP = "STORE_REWARDS_POPUP";
        //Prizes

        public const string WAIT_CITY_BUILDER = "WAIT_CITY_BUILDER";

        //Prize proccessing
        public const string INFO_REWARDS_POPUP = "INFO_REWARDS_POPUP";

        public const string AUTO_WIN_MESSAGE_POPUP = "AUTO_WIN_MESSAGE_POPUP";

        //PLAYER
        public const string PLAYER_PROFILE = "PLAYER_PROFILE";
        public const string PLAYER_TITLES = "PLAYER_TITLES";

        //Rewards Tooltip
        public const string REWARD_TOOLTIP_POPUP = "REWARD_TOOLTIP_POPUP";
        public const string REWARD_TOOLTIP_BACKGROUND_BLOCKER = "REWARD_TOOLTIP_BACKGROUND_BLOCKER";

        //NAME CHANGE
        public const string EDIT_PLAYER_NAME = "EDIT_PLAYER_NAME";

        //LEADERBOARD
        public const string LEADERBOARDS_INFO_EVENTS = "LEADERBOARDS_INFO_EVENTS";
        public const string LEADERBOARDS_INFO_MILESTONES = "LEADERBOARDS_INFO_MILESTONES";



    }
}
