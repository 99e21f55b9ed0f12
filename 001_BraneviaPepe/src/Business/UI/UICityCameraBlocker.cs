/*
 * Turns UI state changes into camera lock messages for the city view. After each view state change
 * it raises EventLockCameraInput, unlocking the camera only when at least one current UI state is
 * in a configurable list. Changes on the loading layer that involve the loading screen are
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Messaging;
using Branevia.Pepe.Business.Management;
using Branevia.UI.Base;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// Adapter for existing UI so it can lock/unlock camera with a new common system.
    /// </summary>
    public class UICityCameraBlocker : MonoBehaviour
    {
        private UIManager _uiManager;

        /// <summary>
        /// Serialized, so the inspector value replaces these defaults; the three states are the
        /// ones where the city camera may move.
        /// </summary>
        [UnityEngine.SerializeField, UsedImplicitly]
        private List<string> _unlockedCameraStates = new List<string> {
            PepeUIManager.CITY_BUILDER,
            PepeUIManager.BUILDING_PLACEMENT,
            PepeUIManager.PLACEMENT_CONFIRMATION
        };

        [UsedImplicitly]
        private void Start()
        {
            _uiManager = PepeUIManager.Instance;
            _uiManager.OnAfterViewStateChange += OnAfterViewStateChange;
        }
        
        private void OnAfterViewStateChange(
            string old,
            string current,
            int layer,
            object context)
        {
            // Changes on the loading layer are skipped only when the loading state is the old or
            // new state; other changes on that layer are still handled.
            if (layer == PepeUIManager.LOADING_ROADRUNNER_LAYER_NUMBER )
            {
                if (old == PepeUIManager.LOADING_ROADRUNNER ||
                    current == PepeUIManager.LOADING_ROADRUNNER)
                {
                    // NOTE: HACK
                    // Skipping because of the hacky way loading roadrunner handles the changes.
                    return;
                }
            }

            // Example: with CurrentStates {HOME, CITY_BUILDER}, the intersection is non-empty, so
            // isLocked is false; with only HOME it is true.
            var isUnlockedCamera =
                _unlockedCameraStates.Intersect(_uiManager.CurrentStates).Any();

            MessageRouter.RaiseMessage(new EventLockCameraInput() {
                isLocked = !isUnlockedCamera
            });
        }
        
        [UsedImplicitly]
        private void OnDestroy()
        {
            if (_uiManager != null)
            {
                _uiManager.OnAfterViewStateChange -= OnAfterViewStateChange;
            }
        }
    }

    [Serializable]
    public class UICityCameraConfig
    {
        public string old;
        public string current;
    }
}
