/*
 * Holds the scene names as string constants so that scene loading code uses one shared spelling.
 */
namespace Branevia.Pepe.Business.Gameplay.Common
{
    /// <summary>
    /// scene name, can not change, sync with scene name
    /// </summary>
    public sealed class SceneConstants
    {
        /// <summary>
        /// These are const values, so they are inlined into callers at compile time, and changing
        /// one requires rebuilding the code that uses it.
        /// </summary>
        public const string SCENE_UI = "scene_ui";
        public const string NEW_SCENE_PRANK_LIVE = "new_scene_prank_live";
        public const string SCENE_INTRO = "scene_intro";
        public const string FOREST_BACKGROUND = "forest_background";
        public const string SCENE_BOOTSTRAP = "scene_bootstrap";
        public const string SCENE_AGE_SELECTION = "scene_age_selection";
        public const string ENV_SELECTION = "env_selection";
        public const string SCENE_HOME = "scene_home_screen";
        public const string SCENE_CITY = "scene_city";
        public const string SCENE_INITIALIZATION = "scene_initialization";
        public const string SCENE_PRANK_RELOAD = "scene_prank_reload";
        public const string SCENE_LOADING = "scene_loading";
    }
}
