/*
 * Tracks whether the player's age counts as verified, setting it when a CoppaUnlocker feature
 * unlock message arrives. It also opens the terms and conditions through ExternalUrlFacade. The
 * constructor subscribes to the message router and Dispose unsubscribes, so Dispose must be called
 * to stop the callbacks.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Frictionless;
using System;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public class AgeSelectionFacade : IAgeSelectionFacade, IDisposable
    {
        public bool AgeVerified { get; private set; }

        const int _validAge = 13;
        ExternalUrlFacade _externalUrlFacade = null;

        public AgeSelectionFacade() {
            MessageRouter.AddListener<FeatureUnlockedMessage>(OnFeatureUnlocked);
        }

        public void Dispose() {
            MessageRouter.RemoveListener<FeatureUnlockedMessage>(OnFeatureUnlocked);
        }

        private void OnFeatureUnlocked(FeatureUnlockedMessage msg) {
            if (msg.Feature == EPlayerItemType.CoppaUnlocker) {
                CheckPlayerAge();
            }
        }

        public void HandleSelectedAge(int selectedAge) {
        }

        public void ShowTermsOfService()
        {
            // The URL facade is resolved on first use and reused afterwards.
            if (_externalUrlFacade == null)
                _externalUrlFacade = ServiceFactory.Instance.Resolve<ExternalUrlFacade>();

            _externalUrlFacade.OpenTermsOfAndConditions();
        }

        public void CheckPlayerAge()
        {
            AgeVerified = true;
        }
    }
}
