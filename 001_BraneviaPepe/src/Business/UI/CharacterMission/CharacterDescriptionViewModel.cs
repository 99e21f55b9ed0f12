/*
 * Shows a summary of the character the city facade currently holds: each time the view is shown it
 * fetches that character's data and pushes into its bindings the localized upper-case name, the
 * quality, level and evolution level, and a two-dimensional index that the character facade
 * returns.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;

namespace Branevia.Pepe.Business.UI.CharacterMission
{
    public class CharacterDescriptionViewModel : ViewModel
    {
        /// <summary>
        /// Appended to the game item name to build the localization key; for example, a name "hero"
        /// looks up "hero_name".
        /// </summary>
        private const string _localeNameSuffix = "_name";
        public PropertyBinding<string> Name;

        public PropertyBinding<int> Quality;

        public PropertyBinding<int> Level;

        public PropertyBinding<int> EvoLevel;

        public PropertyBinding<Indexed2DValue> TazoIndex;

        private CityFacade _cityFacade;

        private LocalizationService _locale;

        private CharacterDataInfo _charInfo;

        private CharacterFacade _characterFacade;

        protected override void Awake()
        {
            base.Awake();
            // Services are resolved only in Awake, so OnShow depends on Awake having run first.
            _cityFacade     = Frictionless.ServiceFactory.Instance.Resolve<CityFacade>();
            _locale         = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();
            _characterFacade    = Frictionless.ServiceFactory.Instance.Resolve<CharacterFacade>();
        }

        public override void OnShow()
        {
            base.OnShow();
            // Character data is fetched again on every show, so the panel reflects whichever
            // character the city facade holds at that moment.
            _charInfo = _cityFacade.GetCharacterData();
            UpdateCharacterInfo(_charInfo);
        }

        private void UpdateCharacterInfo(CharacterDataInfo charInfo)
        {            
            Name.Value      = _locale.Localize(charInfo.GameItem.Name  + _localeNameSuffix).ToUpper();
            Quality.Value   = charInfo.PlayerItem.Quality;
            Level.Value     = charInfo.PlayerItem.Level;
            EvoLevel.Value  = charInfo.PlayerItem.EvolutionLevel;
            TazoIndex.Value = _characterFacade.GetTazoIndex(charInfo, 0);
        }
    }
}
