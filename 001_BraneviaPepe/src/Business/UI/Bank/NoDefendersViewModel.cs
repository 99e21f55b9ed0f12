/*
 * Fills the three text bindings of the empty-defenders panel once, at Start, by localizing each
 * key set in the inspector. A key left empty leaves its binding untouched.
 */
using JetBrains.Annotations;
using UnityEngine;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Frictionless;

namespace Branevia.Pepe.Business.UI.Bank
{
    public class NoDefendersViewModel : ViewModel
    {
        /// <summary>
        /// Localization keys set in the inspector. They are read only in Start, so changing them
        /// afterwards has no effect on the texts.
        /// </summary>
        [SerializeField, UsedImplicitly]
        private string _noDefendersTitleKey;
        
        [SerializeField, UsedImplicitly]
        private string _noDefendersTextKey;
        
        [SerializeField, UsedImplicitly]
        private string _noDefendersBtnKey;

        public PropertyBinding<string> NoDefendersTitle;
        public PropertyBinding<string> NoDefendersText;
        public PropertyBinding<string> NoDefendersBtn;

        [UsedImplicitly]
        private void Start()
        {
            LocalizationService localization = ServiceFactory.Instance.Resolve<LocalizationService>();
            if (!string.IsNullOrEmpty(_noDefendersTitleKey))
            {
                NoDefendersTitle.Value = localization.Localize(_noDefendersTitleKey);
            }
            if (!string.IsNullOrEmpty(_noDefendersTextKey))
            {
                NoDefendersText.Value = localization.Localize(_noDefendersTextKey);
            }
            if (!string.IsNullOrEmpty(_noDefendersBtnKey))
            {
                NoDefendersBtn.Value = localization.Localize(_noDefendersBtnKey);
            }
        }
    }
}
