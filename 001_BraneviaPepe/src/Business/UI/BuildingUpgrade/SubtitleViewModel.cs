/*
 * Sets the screen subtitle to a localized "<game item name>_name" on each show. In the building
 * upgrade state it uses the selected building, and in the character evolution state the selected
 * character. In any other state, or when the check fails, the previous subtitle stays.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Frictionless;

namespace Branevia.Pepe.Business.UI.BuildingUpgrade {
    public class SubtitleViewModel : ViewModel {
        public PropertyBinding<string> Subtitle;

        private CityFacade _cityFacade;

        #region Base Implementation

        public override void OnShow() {
            // Resolved once and kept for later shows.
            if (_cityFacade == null) {
                _cityFacade = ServiceFactory.Instance.Resolve<CityFacade>();
            }

            base.OnShow();
            LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            if (UIManagerUtils.IsAtUIState(UIManagerStates.BUILDING_UPGRADE)) {
                CityItemData cityItemData = _cityFacade.GetSelectedItem();
                BuildingDataInfo buildingData = _cityFacade.GetBuildingData();

                // The building name is used only when the currently selected city item is the same
                // game item as the building data.
                if (buildingData != null && cityItemData.GameItem.Id == buildingData.GameItem.Id) {
                    Subtitle.Value = localizationService.Localize(buildingData.GameItem.Name + "_name");
                }
            } else if (UIManagerUtils.IsAtUIState(UIManagerStates.CHARACTER_EVOLUTION)) {
                CharacterDataInfo characterDataInfo = ServiceFactory.Instance.Resolve<CollectionFacade>().GetSelectedCharacterInfo();
                if (characterDataInfo != null) {
                    Subtitle.Value = localizationService.Localize(characterDataInfo.GameItem.Name + "_name");
                }
            }
        }

        #endregion
    }
}
