/*
 * Gives the UI state machine its layer numbers and state names as its own constants, each copied
 * from UILayerConstants or UIStateConstants. Code can therefore name states and layers through
 * this one class.
 */
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// The game's UI state machine, with the names of its states and layers.
    /// </summary>
    public class PepeUIManager : UIManager
    {
        /// <summary>
        /// These are const, so their values are compiled into the code that uses them. If the
        /// source constants change, callers in other assemblies keep the old values until they are
        /// rebuilt.
        /// </summary>
        public const int LAYER_ZERO = UILayerConstants.LAYER_ZERO;
        public const int LAYER_ONE = UILayerConstants.LAYER_ONE;
        public const int LOADING_ROADRUNNER_LAYER_NUMBER = UILayerConstants.LOADING_ROADRUNNER_LAYER_NUMBER;

        /// <summary>
        /// State names, each equal to the UIStateConstants entry of the same name.
        /// </summary>
        public const string HOME = UIStateConstants.HOME;
        public const string INTRO = UIStateConstants.INTRO;
        public const string GACHA = UIStateConstants.GACHA;
        public const string PRANK = UIStateConstants.PRANK;
        public const string INBOX = UIStateConstants.INBOX;
        public const string LEADERBOARDS = UIStateConstants.LEADERBOARDS;
        public const string CITY_BUILDER = UIStateConstants.CITY_BUILDER;
        public const string BUILDING_PLACEMENT = UIStateConstants.BUILDING_PLACEMENT;
        public const string PLACEMENT_CONFIRMATION = UIStateConstants.PLACEMENT_CONFIRMATION;
        public const string BANK_MANAGER_POPUP = UIStateConstants.BANK_MANAGER_POPUP;
        public const string LOADING_ROADRUNNER = UIStateConstants.LOADING_ROADRUNNER;
    }
}
