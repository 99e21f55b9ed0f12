/*
 * A static tutorial marker on a home screen slot that also controls the slot's lock while the
 * on-rails tutorial runs. Each time the component is enabled, unless that tutorial is completed,
 * it locks or unlocks the slot. This depends on whether the marker's feature is allowed during the
 * tutorial and already activated. It then listens for the message that will unlock the slot. Both
 * listeners are removed on disable. GetPosition reports the collider's bounds center when a
 * collider exists.
 */
using Branevia.Pepe.Business.Gameplay.HomeScreen;
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers
{
    [RequireComponent(typeof(BaseHomeScreenSlot))]
    public class HomeScreenSlotTutorialMarker : StaticTutorialMarker
    {
        private BaseHomeScreenSlot _slot;

        private void OnEnable()
        {
            var tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();

            // Once the on-rails tutorial is completed, the slot's lock state is left untouched and
            // no listener is added.
            if (tutorialFacade.OnRailsTutorialCompleted)
            {
                return;
            }

            _slot = GetComponent<BaseHomeScreenSlot>();
            
            var marker = GetMarker();
            var enable = tutorialFacade.IsFeatureMarkerEnabledDuringTutorial(marker);
            if (enable)
            {
                // Slots whose feature marker is allowed stay locked until that marker is
                // activated; other slots stay locked until the on-rails tutorial (Basics) finishes.
                if (tutorialFacade.IsFeatureMarkerActivated(marker))
                {
                    _slot.ForceLockState(false);
                }
                else
                {
                    _slot.ForceLockState(true);
                    MessageRouter.AddListener<FeatureMarkerActivatedMessage>(OnFeatureMarkerActivated);
                }
            }
            else
            {
                _slot.ForceLockState(true);
                MessageRouter.AddListener<TutorialFinishedMessage>(OnTutorialFinished);
            }
        }

        private void OnDisable()
        {
            MessageRouter.RemoveListener<FeatureMarkerActivatedMessage>(OnFeatureMarkerActivated);
            MessageRouter.RemoveListener<TutorialFinishedMessage>(OnTutorialFinished);
        }

        private void OnTutorialFinished(TutorialFinishedMessage msg)
        {
            // Only the end of the Basics step unlocks the slot. Other finished steps are ignored
            // and the listener stays until the component is disabled.
            if (msg.StepType == ETutorialStepType.Basics)
            {
                _slot.ForceLockState(false);
            }
        }

        private void OnFeatureMarkerActivated(FeatureMarkerActivatedMessage msg)
        {
            // Exact, case-sensitive match between this marker's label and the activated one.
            if (string.Equals(GetMarker(), msg.Marker, System.StringComparison.Ordinal))
            {
                GetComponent<BaseHomeScreenSlot>().ForceLockState(false);
            }
        }

        public override Vector3 GetPosition()
        {
            var boundCollider = GetComponent<Collider>();
            // The center of the collider's bounds can differ from the transform's pivot.
            return boundCollider == null ? gameObject.transform.position : boundCollider.bounds.center;
        }
    }
}
