/*
 * Lists ages 0 to 99, with 0 shown as a dash, turns the picked index into an age and passes it to
 * AgeGateInitializer on confirm. On show it deactivates itself if a valid age is already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core;

namespace Branevia.Pepe.Business.UI.COPPA {
    public class SelectAgeViewModel : ViewModel {
        public PropertyBinding<IEnumerable<string>> AgeList;
        public PropertyBinding<bool> IsValidAge;

        private List<int> _ageList;
        private int _currentAge;
        
        protected override void Awake() {
            base.Awake();
            
            _ageList = Enumerable.Range(0, 100).ToList();
            var list = _ageList.Select(x => x == 0 ? "-" : x.ToString());
            AgeList.Value = list;
        }

        public override void OnShow() {
            base.OnShow();

            if (AgeGateInitializer.IsSelectedAgeValid) {
                gameObject.SetActive(false);
            }
        }

        public void OpenTermsAndConditions() {
            AgeGateInitializer.ShowPrivacyAndTerms();
        }

        /// <summary>
        /// Index 0 maps to age 0, the dash, which leaves IsValidAge false; an index outside 0–99
        /// throws.
        /// </summary>
        public void SetCurrentAge(int ageIndex) {
            _currentAge = _ageList[ageIndex];
            IsValidAge.Value = _currentAge > 0;
        }

        public void OnConfirmClick() {
            AgeGateInitializer.HandleSelectedAge(_currentAge);
        }
    }
}
