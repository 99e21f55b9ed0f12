#if !UNITY_CLOUD_BUILD
#define AQ_DEBUG
#endif // !UNITY_CLOUD_BUILD
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Agents;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Markers;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Markers.Behaviours;
using Branevia.Pepe.Business.Gameplay.TutorialV2.StepBehaviours;
using Branevia.Pepe.Common.CharacterBuild;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Queue;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    public struct TutorialFinishedMessage
    {
        public readonly ETutorialStepType StepType;

        public TutorialFinishedMessage(ETutorialStepType stepType)
        {
            StepType = stepType;
        }
    }

    public class TutorialManagerV2 : ViewModel
    {
        // Public Mutators
        public static TutorialManagerV2 Instance { get; private set; }

        private TutorialManagerV2() { }

        // Public Properties
        public PropertyBinding<ETutorialOverlayType> OverlayType;
        public PropertyBinding<bool> EnableOverlay;

        #region Absolute Single Instance 

        [SerializeField]
        [UsedImplicitly]
        private TutorialArrowView _arrow;
        [SerializeField]
        [UsedImplicitly]
        private TutorialBalloonView _balloon;

        [SerializeField]
        [UsedImplicitly]
        private TutorialAgents _agents;

        #endregion

        #region Temp story side single instance

        // Private Fields
        private TutorialAgentsManager _agentsManager;

        private TutorialFacade _tutorialFacade;

        private GITutorialStep _currentStep;
        private int _currentStepIndex;

        private Coroutine _waitMarkerRegistration;
        private Coroutine _waitAndAdvanceTutorial;

        private Type _msgBasedType;

        private const int _layerCount = 8;
        private const int _errorLayer = 7;

        private TutorialStepConfig _candidateCfg;

        [UsedImplicitly]
        private string[] _lastLayerState;

        private readonly Dictionary<string, TutorialMarkerEntry> _availableMarkers = new Dictionary<string, TutorialMarkerEntry>();

        public TutorialAgentLoadingOperation PreloadTutorialAgents()
        {
            return _agentsManager?.LoadAgents();
        }

        public bool StepActive => gameObject.activeInHierarchy && _currentStep != null;

        private ETutorialCharacterBehaviour _lastCharacterBehaviour;
        private float _ratio;
        private bool _started;

        protected override void Awake()
        {
	        base.Awake();

	        Instance = this;
        }

        #endregion

        #region MonoBehaviour Methods

        [UsedImplicitly]
        private void Start()
        {
	        _tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
	        _started = true;

            if (TutorialFacade.DisableTutorial)
            {
	            gameObject.SetActive(false);
            }
            else
            {
	            if (_balloon != null) _balloon.Hide();

                _lastLayerState = new string[_layerCount];

                UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChange;
                MessageRouter.AddListener<TutorialUpdateMessage>(OnTutorialUpdateMessageReceived);
                MessageRouter.AddListener<TutorialFinishedMessage>(OnTutorialFinished);

                _agentsManager = new TutorialAgentsManager(_agents, ServiceFactory.Instance.Resolve<CharacterObjectFactoryUnlock>());
            }

	        _ratio = Mathf.Clamp((float)Screen.width / Screen.height, 1.33f, 1.77f) / 1.77f;
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
			if (!TutorialFacade.DisableTutorial)
			{
				_availableMarkers.Clear();

			    MessageRouter.RemoveGlobalListener(OnMessageReceived);

                UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;
				MessageRouter.RemoveListener<TutorialUpdateMessage>(OnTutorialUpdateMessageReceived);
				MessageRouter.RemoveListener<TutorialFinishedMessage>(OnTutorialFinished);
			}

	        if (Instance == this)
	        {
		        Instance = null;
	        }
        }

        #endregion

        #region Messaging

        private void OnTutorialUpdateMessageReceived(TutorialUpdateMessage obj)
        {
            if (!_started)
                return;

            MarkerActivationCheck();

            if (_tutorialFacade.AvailableSteps.Count <= 0)
            {
	            return;
            }

            if (_currentStep != null)
            {
                if (_tutorialFacade.AvailableSteps.Exists(s => s.Label.Equals(_currentStep.Label)))
                {
                    return;
                }
            }

	        CheckTutorial();
        }

        private void OnTutorialFinished(TutorialFinishedMessage message)
        {
	        MarkerActivationCheck();
	        ForceDisableOverlay();
        }

        private void OnAfterViewStateChange(string previous, string current, int layer, object context)
        {
	        var canDetectState = layer > -1 && layer < _layerCount;

	        if (canDetectState)
	        {
		        _lastLayerState[layer] = current;
		        CheckTutorial();
	        }
        }

        private void CheckTutorial()
        {
            if (!_started || !gameObject.activeInHierarchy)
            {
                return;
            }

            WaitingManualClaim(_candidateCfg);

            if (_waitMarkerRegistration != null)
            {
                StopCoroutine(_waitMarkerRegistration);
                _waitMarkerRegistration = null;
            }

            if (_waitAndAdvanceTutorial != null)
            {
                StopCoroutine(_waitAndAdvanceTutorial);
                _waitAndAdvanceTutorial = null;
            }

            _waitMarkerRegistration = StartCoroutine(WaitMarkerRegistration());
        }

        private bool WaitingManualClaim (TutorialStepConfig stepConfig)
        {
            if (stepConfig == null)
            {
                return false;
            }

            var isManualClaim = stepConfig.AdditionalAction == EStepAdditionalAction.EnableManualClaim;
            if (isManualClaim)
            {
                var isValidState = UIManagerUtils.IsAtHomeScreenUIStateOnly() || UIManagerUtils.IsAtCityBuilderUIStateOnly();

                if (isValidState)
                {
                    ServiceFactory.Instance.Resolve<CollectionFacade>().ManualClaimEnabled = true;
                    ServiceFactory.Instance.Resolve<QueueService>().TryExecute();
                    return true;
                }
            }

            if (!isManualClaim)
            {
                ServiceFactory.Instance.Resolve<CollectionFacade>().ManualClaimEnabled = false;
            }

            return false;
        }

        private IEnumerator WaitMarkerRegistration()
        {
            // Wait for markers... :)
            _candidateCfg = null;
            if (!_started || _tutorialFacade.AvailableSteps.Count == 0)
            {
                yield break;
            }

            var layerState = _lastLayerState != null && _lastLayerState.Length > _errorLayer ? _lastLayerState[_errorLayer] : string.Empty;
            var partialReset = string.IsNullOrEmpty(layerState) || layerState.Equals("NONE");

            ResetTutorialEntities(partialReset);

            var step = _currentStep;
            if (step == null)
            {
                _currentStepIndex = _tutorialFacade.InitialConfig;
                step = _tutorialFacade.AvailableSteps.Find(ValidConfig);
            }

            var stepData = step != null ? _tutorialFacade.GetStepData(step.Id) : null;

            if (stepData == null || stepData.Configurations.Count <= _currentStepIndex)
            {
	            _tutorialFacade.DeliveryEnabled = false;
            }
            else
            {
                _tutorialFacade.DeliveryEnabled = stepData.Configurations[_currentStepIndex].AdditionalAction == EStepAdditionalAction.EnableDelivery;
            }

            yield return null;

            if (UIManager.Instance.CurrentStates.Count <= 0)
            {
	            yield break;
            }

            if (stepData != null)
            {
                _candidateCfg = stepData.Configurations[_currentStepIndex];

                if (WaitingManualClaim (_candidateCfg))
                {
                    yield break;
                }

                string currentLayerState = string.Empty;

                for(var counter = _lastLayerState.Length - 1; counter > -1; counter-- )
                {
                    var state = _lastLayerState[counter];

                    if (string.IsNullOrEmpty(state) || state.Equals("NONE"))
                    {
                        continue;
                    }

                    currentLayerState = state;
                    break;
                }

                if (!string.Equals(currentLayerState, _candidateCfg.UIState))
                {
                    if (_candidateCfg.ForcedUIState)
                    {
                        UIManager.Instance.ChangeState(_candidateCfg.UIState);
                    }

                    yield break;
                }
            }

            if (stepData == null || HasRequiredMarkers(_candidateCfg))
            {
                _waitMarkerRegistration = null;
                StepMarkersConfig(step, _currentStepIndex, true);
            }
            else
            {
                while (!HasRequiredMarkers(_candidateCfg))
                {
                    yield return null;
                }

                _waitMarkerRegistration = null;
                StepMarkersConfig(step, _currentStepIndex, true);
            }
        }

        private bool ValidConfig(GITutorialStep step)
        {
            var data = _tutorialFacade.GetStepData(step.Id);

            var isValid = data.Configurations != null && data.Configurations.Count > 0 &&
                          _currentStepIndex < data.Configurations.Count;

            if (isValid)
            {
                var cfg = data.Configurations[_currentStepIndex];
                var isStateValid = cfg.ForcedUIState || IsOnUIState(cfg.UIState);
                var isManualClaim = cfg.AdditionalAction == EStepAdditionalAction.EnableManualClaim;
                return isStateValid || isManualClaim;
            }

            return false;
        }

        // If the state is city builder, the check should be slightly different.
        // All city builder UI states correspond to if you're on the overview state.
        private bool IsOnUIState(string state)
        {
            if (string.Equals(state, "CITY_BUILDER", StringComparison.OrdinalIgnoreCase))
                return UIManagerUtils.IsAtCityBuilderUIStateOnly();
            else
                return UIManagerUtils.IsAtUIState(state);
        }

        private bool HasRequiredMarkers(TutorialStepConfig cfg)
        {
            // We assume that the dialogs will be at the same layer and the first view is the one 
            // that will be modified (with the additional back one that we could use as a canvas change)
            for (var counter = 0; counter < _candidateCfg.Markers.Count; counter++)
            {
	            if (!_availableMarkers.TryGetValue(_candidateCfg.Markers[counter].Marker, out var entry) ||
	                !entry.GameObject.activeInHierarchy)
	            {
		            return false;
	            }
            }

            return cfg.ArrowBehaviour == ETutorialArrowBehaviour.NoArrow ||
                   string.IsNullOrEmpty(cfg.ArrowReferenceMarker) ||
                   _availableMarkers.TryGetValue(cfg.ArrowReferenceMarker, out var markerEntry) &&
                   markerEntry.GameObject.activeInHierarchy;
        }

        #endregion

        #region Tutorial Handling Methods

        private void StepMarkersConfig(GITutorialStep step, int index, bool forced = false)
        {
            // don't process previous steps
            if (!_started || step == _currentStep && index == _currentStepIndex && !forced)
                return;

            MessageRouter.RemoveGlobalListener(OnMessageReceived);
            _msgBasedType = null;

            if (step != null)
            {
                if (!_tutorialFacade.StartStep(step.Id))
                {
                    return;
                }

                _tutorialFacade.DeliveryEnabled = false;

                TutorialStepUISetup(step, index);
            }
            else
            {
                TutorialStepUISetup(null, 0);
            }
        }

        private void TutorialStepUISetup(GITutorialStep step, int cfgIndex)
        {
            if (step != null)
            {
                var data = _tutorialFacade.GetStepData(step.Id);

                if (data == null || cfgIndex >= data.Configurations.Count)
                {
                    return;
                }

                var stepConfig = data.Configurations[cfgIndex];

                WaitingManualClaim(stepConfig);

                MessageRouter.RaiseMessage(new TutorialStepActivatedMessage { TutorialStepConfig = stepConfig });

                EnableOverlay.Value = stepConfig.OverlayType != ETutorialOverlayType.NoOverlay;

                if (OverlayType.Value != stepConfig.OverlayType)
                {
                    OverlayType.Value = stepConfig.OverlayType;
                }

                if (_balloon != null)
                {
                    _balloon.Show(stepConfig.Balloon ? stepConfig.BalloonAttrs : null, _ratio);
                }

                SetCharacter (_lastCharacterBehaviour, stepConfig.CharacterBehaviour);

                var gachaFacade = ServiceFactory.Instance.Resolve<GachaFacade>();
                if (!string.IsNullOrEmpty(stepConfig.GachaOverride)
                    && gachaFacade.CurrentGachaTag != stepConfig.GachaOverride)
                {
                    gachaFacade.SelectGacha(stepConfig.GachaOverride);
                }

                if(!string.IsNullOrEmpty(stepConfig.ShopRegionOverride))
                {
                    var regions = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemsByType<GIRegion>();

                    var region = regions.Find(i => string.Equals(i.Name, stepConfig.ShopRegionOverride, StringComparison.OrdinalIgnoreCase));
                    if(region != null)
                    {
                        var shopFacade = ServiceFactory.Instance.Resolve<ShopFacade>();
                        if(shopFacade.GetCurrentRegionId() != region.Id)
                        {
                            shopFacade.SelectShopBuildingsRegion(region.Id);
                        }
                    }
                }

                switch (stepConfig.StepBehaviour)
                {
                    case EStepBehaviour.TimeBasedAdvanceStep:
                    case EStepBehaviour.TimeBasedAdvanceConfig:
                    if (stepConfig.Seconds > 0)
                    {
                        _waitAndAdvanceTutorial =
                            StartCoroutine(WaitAndAdvanceTutorial(stepConfig.Seconds,
                                stepConfig.StepBehaviour == EStepBehaviour.TimeBasedAdvanceStep));
                    }
                    break;
                    case EStepBehaviour.MessageBasedAdvanceStep:
                    case EStepBehaviour.MessageBasedAdvanceConfig:
                    if (!string.IsNullOrEmpty(stepConfig.MessageType))
                    {
                        _msgBasedType = null;

                        // I have doubts about this. Opening the Assemblies and perform a search
                        // on each of them seems too expensive.
                        var typesInAssembly = GetType().Assembly.GetTypes();
                        for (var counter = 0; counter < typesInAssembly.Length; counter++)
                        {
                            if (typesInAssembly[counter].Name.Equals(stepConfig.MessageType))
                            {
                                _msgBasedType = typesInAssembly[counter];
                                break;
                            }
                        }

                        if (_msgBasedType != null)
                            MessageRouter.AddGlobalListener(OnMessageReceived);
                    }
                    break;
                }

                // arrow setup
                if (_arrow != null)
                {
                    if (stepConfig.ArrowBehaviour != ETutorialArrowBehaviour.NoArrow &&
                        !string.IsNullOrEmpty(stepConfig.ArrowReferenceMarker))
                    {
                        if (_availableMarkers.TryGetValue(stepConfig.ArrowReferenceMarker, out var entry))
                        {
                            _arrow.HandleTargetSet(entry.Marker, stepConfig.ArrowBehaviour, 
                                stepConfig.ArrowOffset, _ratio);
                        }
                        else
                        {
							Debug.LogWarning("marker used as reference to the tutorial arrow has not been found : " + stepConfig.ArrowReferenceMarker);
                        }
                    }
                    else
                    {
                        _arrow.HandleTargetSet(null, ETutorialArrowBehaviour.NoArrow, Vector2.zero, 1f);
                    }
                }

                using (var markersIt = _availableMarkers.GetEnumerator())
                {
	                while (markersIt.MoveNext())
	                {
		                // check markers behaviours
		                var markerCfg = stepConfig.Markers.Find(k => k.Marker == markersIt.Current.Key);
		                if (markerCfg != null)
		                {
			                _wantsMarkerReset = _wantsMarkerReset || markerCfg.Behaviours.Count > 0;

			                for (var subcounter = 0; subcounter < markerCfg.Behaviours.Count; subcounter++)
			                {
				                switch (markerCfg.Behaviours[subcounter])
				                {
					                case ETutorialMarkerBehaviour.Highlight:
						                markersIt.Current.Value.AddBehaviour<HighlightBehaviour>();
						                break;
					                case ETutorialMarkerBehaviour.AdvanceTutorial:
						                markersIt.Current.Value.AddBehaviour<AdvanceTutorialBehavior>();
						                break;
					                case ETutorialMarkerBehaviour.AdvanceStepConfig:
						                markersIt.Current.Value.AddBehaviour<AdvanceStepConfigBehaviour>();
						                break;
					                case ETutorialMarkerBehaviour.Hide:
						                markersIt.Current.Value.AddBehaviour<HideBehaviour>();
						                break;
					                case ETutorialMarkerBehaviour.StopNavAgent:
						                markersIt.Current.Value.AddBehaviour<StopNavAgentBehaviour>();
						                break;
					                case ETutorialMarkerBehaviour.ZoomIn:
						                markersIt.Current.Value.AddBehaviour<ZoomInAgentBehaviour>();
						                break;
					                case ETutorialMarkerBehaviour.LookAt:
						                markersIt.Current.Value.AddBehaviour<LookAtBehaviour>();
						                break;
				                }
			                }
		                }
		                else
		                {
			                markersIt.Current.Value.Restore();
		                }
	                }
                }

                FeatureMarkerActivationCheck();
            }
            else
            {
	            ResetTutorialEntities();
	            cfgIndex = 0;
            }

            _candidateCfg = null;
            _currentStep = step;
            _currentStepIndex = cfgIndex;
        }

		private void OnMessageReceived (object obj)
		{
            if(obj.GetType() == _msgBasedType && Instance._currentStep != null)
            {
				var data = _tutorialFacade.GetStepData (Instance._currentStep.Id);

				var behaviour = data.Configurations[Instance._currentStepIndex].StepBehaviour;
				if (behaviour == EStepBehaviour.MessageBasedAdvanceStep)
                {
					Instance.AdvanceTutorial ();
				}
                else if (behaviour == EStepBehaviour.MessageBasedAdvanceConfig)
                {
					Instance.AdvanceStepConfig ();
				}
			}
		}

		private void ResetTutorialEntities(bool partial = false)
		{
			if (!partial)
			{
				if (_currentStep != null)
				{
					var stepConfig = _tutorialFacade.GetStepData(_currentStep.Id).Configurations[_currentStepIndex];

					EnableOverlay.Value = EnableOverlay.Value && stepConfig.ActiveAfterStepCompletion;

					var prevBehaviour = stepConfig.CharacterBehaviour;

					SetCharacter(prevBehaviour, ETutorialCharacterBehaviour.NoCharacter);

					if (!EnableOverlay.Value || _currentStep.StepType == ETutorialStepType.Contextual)
					{
						ForceDisableOverlay();
					}
				}

				if (_balloon != null)
				{
					_balloon.Hide();
				}
			}

			if (_arrow != null)
			{
				_arrow.HandleTargetSet(null, ETutorialArrowBehaviour.NoArrow, Vector2.zero, 1f);
			}

			if (_wantsMarkerReset)
			{
				// Restore everything
				foreach (var entry in _availableMarkers)
				{
					if (entry.Value != null)
					{
						entry.Value.Restore();
					}
				}

				_wantsMarkerReset = false;
			}
		}

        #endregion

    #region Marker Handling

        private void MarkerActivationCheck()
        {
	        if (!_started || _tutorialFacade.OnRailsTutorialCompleted)
	        {
		        return;
	        }

	        for (var counter = 0; counter < _tutorialFacade.ActivationConfigs.Count; counter++)
	        {
		        var markerName = _tutorialFacade.ActivationConfigs[counter].Marker;
		        
		        if (!_availableMarkers.TryGetValue(markerName, out var markerEntry))
		        {
			        continue;
		        }

		        if (markerEntry.GameObject.GetComponent<MarkerHideBehaviour>() != null)
		        {
			        continue;
		        }

		        var validConfig = false;

		        for (var i = 0; i < _tutorialFacade.ValidActivationConfigs.Count; i++)
		        {
			        if (_tutorialFacade.ValidActivationConfigs[i].Marker != markerName)
			        {
				        continue;
			        }

			        validConfig = true;
			        break;
		        }

		        if (!validConfig)
		        {
			        markerEntry.GameObject.AddComponent<MarkerHideBehaviour>();
		        }
	        }
        }

        private void FeatureMarkerActivationCheck ()
        {
	        if (!_started)
	        {
		        return;
	        }

	        for (var counter = 0; counter < _tutorialFacade.ValidFeatureActivationConfigs.Count; counter++)
	        {
		        var markerName = _tutorialFacade.ValidFeatureActivationConfigs[counter].Marker;
		        
		        if (_tutorialFacade.ActiveFeatureMarkers.Contains(markerName))
		        {
			        continue;
		        }

		        if (_availableMarkers.TryGetValue(markerName, out var markerEntry))
		        {
			        _tutorialFacade.ActiveFeatureMarkers.Add(markerName);
			        MessageRouter.RaiseMessage(new FeatureMarkerActivatedMessage { Marker = markerEntry.Marker.GetMarker() });
		        }
	        }
        }

        #endregion

        #region Character Handling

        private void SetCharacter (ETutorialCharacterBehaviour currBehaviour, ETutorialCharacterBehaviour newBehaviour)
        {
			if (currBehaviour == newBehaviour)
			{
				return;
			}

			if (currBehaviour != ETutorialCharacterBehaviour.NoCharacter)
			{
				_agentsManager.HideCurrentAgent();
			}

			if (newBehaviour != ETutorialCharacterBehaviour.NoCharacter)
			{
				_agentsManager.SetAgent(newBehaviour);
			}

			_lastCharacterBehaviour = newBehaviour;
        }

        #endregion

        #region Coroutines

        private IEnumerator WaitAndAdvanceTutorial (float seconds, bool step)
        {
            yield return new WaitForSeconds (seconds);
            _waitAndAdvanceTutorial = null;
            if (step)
            {
               	AdvanceTutorial ();
            }
            else
            {
               	AdvanceStepConfig ();
            }
        }
        #endregion

        #region Optimized Hack

        private bool _wantsMarkerReset;

        #endregion
        // it is easier (in this case) to track the marker references in this way as the type of the marker
        // is not fixed (could be RecycledCharacterView) which would shortcut our GetComponent SQRT(N)
        #region Tutorial Markers Handling

        public bool RegisterMarker(ITutorialMarker marker, bool overwriteExisting = true)
        {
            if (!TutorialFacade.DisableTutorial)
            {
                if (string.IsNullOrEmpty(marker.GetMarker()))
                {
                    return false;
                }

                if (!_availableMarkers.TryGetValue (marker.GetMarker (), out var entry))
                {
                    _availableMarkers.Add(marker.GetMarker(), new TutorialMarkerEntry(marker));
                }
                else if (marker.GetGameObject() != entry.GameObject)
                {
                    if (overwriteExisting)
                    {
                        _availableMarkers[marker.GetMarker()] = new TutorialMarkerEntry(marker);
                        CheckTutorial();
                    }
                    else
                    {
                        MarkerActivationCheck();
                        return false;
                    }
                }
            }

            MarkerActivationCheck();
            return true;
        }

        public void UnregisterMarker(ITutorialMarker marker)
        {
            if (TutorialFacade.DisableTutorial)
            {
                return;
            }

            if (!_availableMarkers.TryGetValue (marker.GetMarker (), out var entry) ||
                marker.GetGameObject () != entry.GameObject)
            {
	            return;
            }
            
            // try to restore as we don't want to keep an instance value changed
            entry.Restore();

            // We are removing a marker that is currently being used by a tutorial step
            // restart the check
            _availableMarkers.Remove(marker.GetMarker());

            var stepConfigMarker = false;
            if (_currentStep != null && _currentStepIndex > -1)
            {
                var data = _tutorialFacade.GetStepData(_currentStep.Id);
                stepConfigMarker = data.Configurations[_currentStepIndex].Markers.Exists(i => i.Marker == marker.GetMarker());
            }

            // if the current step its not using the marker, we probably deleted a candidate.
            // Look into one more case, the candidate wants to unregister something different
            // this will end up on an infinite loop.
            if (!stepConfigMarker)
            {
                stepConfigMarker = _candidateCfg != null && _candidateCfg.Markers.Exists(i => i.Marker == marker.GetMarker());
            }

            if (stepConfigMarker)
            {
                CheckTutorial();
            }
        }
        #endregion

        #region Utility Behaviour Methods

        public void AdvanceTutorial()
        {
            if (!_started)
            {
                return;
            }

            MessageRouter.RaiseMessage(new AdvanceTutorialOrStepConfigMessage());

            ResetTutorialEntities(false);

            _tutorialFacade.AdvanceTutorial(_currentStepIndex);

            _currentStep = null;
            _currentStepIndex = 0;
        }

        public void AdvanceStepConfig()
        {
            if (TutorialFacade.DisableTutorial || !_started)
            {
                return;
            }

            // Advancing the last configuration completes the step, as AdvanceTutorial does, so
            // the index never passes the configurations.
            if (_currentStep != null && _currentStepIndex + 1 >= _tutorialFacade.GetStepData(_currentStep.Id).Configurations.Count)
            {
                AdvanceTutorial();
                return;
            }

            MessageRouter.RaiseMessage(new AdvanceTutorialOrStepConfigMessage());

            if (_waitMarkerRegistration != null) StopCoroutine(_waitMarkerRegistration);

            _tutorialFacade.AdvanceTutorial(_currentStepIndex);

            _currentStepIndex += 1;

            CheckTutorial();
        }

        public void ForceEnableOverlay()
        {
            EnableOverlay.Value = true;
            OverlayType.Value = ETutorialOverlayType.OverlayTransparent;
        }

        public void ForceDisableOverlay()
        {
            EnableOverlay.Value = false;
            OverlayType.Value = ETutorialOverlayType.NoOverlay;
        }

	    public void ReloadTutorialStep(string id, List<TutorialStepConfig> configs)
        {
        }

        #endregion

        #region Request From Children Views

        public void OverlayRequestAdvance()
        {
            if (!_started)
            {
                return;
            }

            if (_currentStep == null || _currentStepIndex <= -1)
            {
                return;
            }

            var configurations = _tutorialFacade.GetStepData(_currentStep.Id).Configurations;

            if (_currentStepIndex >= configurations.Count)
            {
                return;
            }

            var cfg = configurations[_currentStepIndex];

            if (cfg.StepBehaviour == EStepBehaviour.TapBasedAdvanceStep)
            {
                AdvanceTutorial ();
            }
            else if (cfg.StepBehaviour == EStepBehaviour.TapBasedAdvanceConfig)
            {
                AdvanceStepConfig ();
            }
        }

        #endregion

        #region Developer Utils

        public bool CanActivateMarker(string markerName)
        {
            if (!_started)
            {
                return false;
            }

            var isFeatureMarker = false;

            for (var counter = 0; counter < _tutorialFacade.ActivationConfigs.Count; counter++)
            {
                var cfg = _tutorialFacade.ActivationConfigs[counter];
                if(cfg.Marker == markerName)
                {
                    isFeatureMarker = true;
                    break;
                }
            }

            if (!isFeatureMarker)
            {
                return true;
            }

            for (var counter = 0; counter < _tutorialFacade.ValidActivationConfigs.Count; counter++)
            {
                var cfg = _tutorialFacade.ValidActivationConfigs[counter];
                if(cfg.Marker == markerName)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
