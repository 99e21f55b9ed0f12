/*
 * Main menu buttons that each load one scene by name, replacing the current scene. A flag lets
 * only the first request per menu instance go through.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Branevia.Pepe.UI.View
{
    public class MainMenuView : MonoBehaviour
    {
        private const string GACHA_LEVEL_NAME = "gacha";
		private const string PRANK_GAMEPLAY_LEVEL_NAME = "";
        private const string CITY_BUILDER_LEVEL_NAME = "world_builder";
        private const string PRANK_ANIMATION_TEST_LEVEL_NAME = "bugs_bunny";

        private bool m_loadingLevel;
        
        private void Start()
        {
            // Reset on Start so the menu accepts one load after it appears.
            m_loadingLevel = false;
        }

        public void LoadGacha()
        {
            LoadLevel(GACHA_LEVEL_NAME);
        }
		
		public void LoadPrankGameplay()
		{
			LoadLevel(PRANK_GAMEPLAY_LEVEL_NAME);
		}

        public void LoadCityBuilder()
        {
            LoadLevel(CITY_BUILDER_LEVEL_NAME);
        }

        public void LoadPrankAnimationTest()
        {
            LoadLevel(PRANK_ANIMATION_TEST_LEVEL_NAME);
        }

        private void LoadLevel(string p_level)
        {
            // Every later request is ignored once a load has started, so double taps cannot load
            // twice.
            if (m_loadingLevel)
                return;

            m_loadingLevel = true;
            SceneManager.LoadScene(p_level);
        }
    }
}
