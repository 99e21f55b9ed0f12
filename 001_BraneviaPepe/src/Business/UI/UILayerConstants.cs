/*
 * Collects UI layer numbers in one place. Some are literal integers; many alias layer constants on
 * PepeUIManager, so their values follow that class.
 */
namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// Several names share one number: ALLIANCE_SETTINGS_LAYER and YES_NO_DIALOGUE_LAYER are both
    /// 1, and QUESTS_CLAIM_BLOCKER_LAYER and BLOCKER_LOADING_LAYER are both 6.
    /// </summary>
    public sealed class UILayerConstants
    {   
        public const int GENERIC_INFO_POPUP_LAYER = PepeUIManager.LAYER_ONE;
        public const int INFO_REWARDS_LAYER       = PepeUIManager.LAYER_ONE;
        public const int QUESTS_CLAIM_BLOCKER_LAYER = 6;
        public const int LEVEL_UP_POPUP_LAYER       = PepeUIManager.LAYER_ONE;
        public const int HOME_SCREEN_LAYER          = PepeUIManager.LAYER_ZERO;
        public const int SHOP_LAYER                 = PepeUIManager.LAYER_ZERO;
        public const int STORE_REWARDS_POPUP_LAYER  = PepeUIManager.LAYER_ONE;
        public const int CITY_BUILDER_LAYER         = PepeUIManager.LAYER_ZERO;

        /// <summary>
        /// This class's own value is 8; UICityCameraBlocker reads the constant of the same name
        /// from PepeUIManager instead, so the two can differ.
        /// </summary>
        public const int LOADING_ROADRUNNER_LAYER_NUMBER = 8;

        public const int ALLIANCE_SETTINGS_LAYER = 1;

        /// <summary>
        /// These local constants feed GAME_SETTINGS_LAYER and NO_DEFENDERS_POPUP_LAYER, both 7.
        /// </summary>
        public const int LAYER_ZERO                     = 0;
        public const int LAYER_ONE                      = 1;
        public const int LAYER_THREE                    = 3;
        public const int LAYER_SEVEN                    = 7;
        public const int YES_NO_DIALOGUE_LAYER          = 1;
        public const int ALLIANCE_KICKOUT_LAYER         = PepeUIManager.LAYER_ONE;
        public const int ALLIANCE_KICKOUT_FEEDBACK_LAYER= PepeUIManager.LAYER_ONE;
        public const int BLOCKER_LOADING_LAYER          = 6;
        public const int LOADING_01_LAYER               = 2;

        public const int GAME_SETTINGS_LAYER = LAYER_SEVEN;

        public const int INTERSTITIAL_POPUP_LAYER       = PepeUIManager.LAYER_ONE;
        public const int VIDEOS_ADS_POPUP_LAYER         = PepeUIManager.LAYER_ONE;

        //Layer for crate popup
        public const int CRATE_POPUP_LAYER = PepeUIManager.LAYER_ONE;

        public const int NO_DEFENDERS_POPUP_LAYER       = LAYER_SEVEN;

        public const int REWARD_TOOLTIP_BACKGROUND_LAYER = 9;
    }
}
