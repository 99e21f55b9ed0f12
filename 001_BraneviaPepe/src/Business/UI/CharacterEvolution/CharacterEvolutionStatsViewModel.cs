/*
 * Shows one stat increase of an evolution level as a two-element Description array: the localized
 * stat name, then the increment as text.
 */
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.UI.CharacterEvolution.Model;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Frictionless;

namespace Branevia.Pepe.Business.UI.CharacterEvolution
{
    public class CharacterEvolutionStatsViewModel : ViewModel
    {
        #region Private and Protected Fields

        protected StatEvolutionData _statsData;
        private LocalizationService _localeService;

        #endregion

        #region Public Fields

        public PropertyBinding<object[]> Description;
        
        #endregion

        #region ViewModel Implementation

        public override void SetData(object data)
        {
            base.SetData(data);
            _statsData = data as StatEvolutionData;
        }

        public override void OnShow()
        {
            // Resolved lazily on the first show, before base.OnShow, so Description can already be
            // built on this call.
            if (_localeService == null)
            {
                _localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
            }
            base.OnShow();

            if (_statsData == null)
            {
                return;
            }
            // For example, Increment 5 gives "5" as the second element; the first element comes
            // from GetStatName for the stat.
            Description.Value = new object[]
            {
                _localeService.GetStatName(_statsData.Stat),
                _statsData.Increment.ToString()
            };
        }

        #endregion

    }
}
