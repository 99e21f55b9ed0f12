/*
 * View model whose Awake loads the initialization scene straight away. Its public handlers flip
 * static switches for the tutorial and for showing localization keys, and they update the matching
 * bound labels.
 */
using System.Diagnostics.CodeAnalysis;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Branevia.Pepe.Common.Util.EnvironmentSelector
{
    [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Local")]
    [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Global")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local")]
    public class EnvironmentSelectorViewModel : ViewModel
    {
        private EnvironmentSelectorService _environmentSelectorService;

        public EnvironmentItem Item;

        public Transform ItemContainer;

        public PropertyBinding<string> TutorialEnabledText;

        public PropertyBinding<string> EnvironmentNameOrUrl;

        public PropertyBinding<string> BuildNumberText;

        public PropertyBinding<string> LocKeysEnabledText;

        public void ToggleTutorialEnabled()
        {
            // DisableTutorial is static on TutorialFacade, so the toggle applies to every reader
            // of it. The label is then rewritten from the new value.
            TutorialFacade.DisableTutorial = !TutorialFacade.DisableTutorial;
            UpdateTutorialText();
        }

        private void UpdateTutorialText()
        {
            TutorialEnabledText.Value = "TUTORIAL: " + (TutorialFacade.DisableTutorial
                    ? "DISABLED"
                    : "ENABLED");
        }

        [UsedImplicitly]
        protected override void Awake()
        {
            LoadGameScene();
        }

        public void ResetProfiles()
        {
        }

        public void DeleteBundles()
        {
        }

		public void EnvironmentChanged(string currentText)
		{
            
        }
        public void GoToEnvironment()
        {
            
        }

        public void OnShowLocKeysPressed()
        {
            // Flips the static flag on LocalizationService and shows the new value as ON or OFF in
            // the bound text.
            bool showLocKeys = !LocalizationService.ShowLocalizationKeysOnly;
            LocalizationService.ShowLocalizationKeysOnly = showLocKeys;
            LocKeysEnabledText.Value = showLocKeys ? "ON" : "OFF";
        }

        #region Helper methods

        private static void LoadGameScene()
        {
            // Single mode unloads every open scene, including the one holding this view model, and
            // leaves only the initialization scene.
            SceneManager.LoadScene("scene_initialization", LoadSceneMode.Single);
        }

        #endregion
    }
}
