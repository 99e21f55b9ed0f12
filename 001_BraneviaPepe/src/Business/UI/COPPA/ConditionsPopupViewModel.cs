/*
 * A view model whose two public methods open the terms of service and the privacy policy through
 * AgeGateInitializer.
 */
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.COPPA {
    public class ConditionsPopupViewModel : ViewModel {
        public void ShowTermsOfService() {
            Core.AgeGateInitializer.OpenTermsAndConditions();
        }

        public void ShowPrivacyPolicy() {
            Core.AgeGateInitializer.OpenPrivacyPolicy();
        }
    }
}
