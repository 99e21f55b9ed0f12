/*
 * Serializable data shapes for tutorial steps. Each step config holds UI state, timing, arrow,
 * balloon, character and overlay settings, plus marker configs that name a marker and the
 * behaviours to apply to it. TutorialStepData groups a step's configurations with its recovery
 * data, and TutorialStepConfigEntry ties that data to a step and item id.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery;
using Branevia.Pepe.Business.Gameplay.TutorialV2.StepBehaviours;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Markers.Behaviours;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    [System.Serializable]
    public class TutorialStepConfig
    {
        public string UIState;
        public bool ForcedUIState;
        public EStepAdditionalAction AdditionalAction;
        public EStepBehaviour StepBehaviour;
        public float Seconds;
        public string MessageType;
        public string ArrowReferenceMarker;
        public string LocalizationKey;
        public ETutorialArrowBehaviour ArrowBehaviour;
        public Vector2 ArrowOffset;
        public bool Balloon;
        public BalloonDescriptor BalloonAttrs;
        public ETutorialCharacterBehaviour CharacterBehaviour;
        public ETutorialOverlayType OverlayType;
        public bool ActiveAfterStepCompletion;
        public string GachaOverride;
        public string ShopRegionOverride;
        
        public List<TutorialStepMarkerConfig> Markers;

        public TutorialStepConfig ()
        {
            // Markers starts as an empty list rather than null, so code can iterate it without a
            // null check.
            Markers = new List<TutorialStepMarkerConfig> ();
            ArrowOffset = Vector2.zero;
        }
    }

    [System.Serializable]
    public class TutorialStepMarkerConfig
    {
        public string Marker;
        public List<ETutorialMarkerBehaviour> Behaviours;

        public TutorialStepMarkerConfig ()
        {
            Behaviours = new List<ETutorialMarkerBehaviour> ();
        }
    }

    [System.Serializable]
    public class TutorialStepData
    {
        public StepRecoveryData RecoveryData = new StepRecoveryData();
        public bool CanResumeTutorial = false;
        public List<TutorialStepConfig> Configurations = new List<TutorialStepConfig>();
        /// <summary>
        /// EndTimes is kept out of serialization and starts null, so it holds only runtime values
        /// and must be assigned before use.
        /// </summary>
        [System.NonSerialized]public List<long> EndTimes = null;
    }

    [System.Serializable]
    public class TutorialStepConfigEntry
    {
        public string TutorialStep;
        public string ItemId;
        public string MetaData;
        public TutorialStepData StepData;
        public List<TutorialStepConfig>Configurations
        {
            // Configurations reads and writes StepData's list directly, so StepData must be set or
            // this accessor throws a NullReferenceException.
            get { return StepData.Configurations; }
            set { StepData.Configurations = value; }
        }
    }
}
