/*
 * Turns ErrorNotificationMessage broadcasts into an error popup. Awake subscribes and
 * pre-localizes the titles and messages of the Inspector configurations. ErrorHandler matches the
 * message's Behaviour to a configuration, fills the bindings and switches the UI to the ERROR
 * state, except that maintenance messages go straight to MAINTENANCE_POPUP. On close,
 * OnCloseErrorPopup carries out the matched configuration's CloseOperation and then runs the
 * message's close callback. A _suspended flag records whether a ResetGame error is up while the
 * popup shows, and OnHide and OnDestroy clear it.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Notifications {
    /// <summary>
    /// There is one Inspector entry per error Behaviour. ErrorHandler only ever finds the first
    /// entry with a given Behaviour.
    /// </summary>
    [Serializable]
    public class ErrorTypeConfiguration {
        public EErrorBehaviour Behaviour;
        public ECloseOperation CloseOperation;
        public string Title;
        public string Message;
        public int AnimationIndex;
        
        /// <summary>
        /// Set by GetLocalizedLabels during Awake from the Title and Message keys.
        /// </summary>
        public string LocalizedTitle { get; set; }
        public string LocalizedMessage { get; set; }
    }
    
    public class ErrorNotificationViewModel : ViewModel {
        [SerializeField, UsedImplicitly]
        private List<ErrorTypeConfiguration> _errorConfigurations = new List<ErrorTypeConfiguration>();
        [UsedImplicitly] public PropertyBinding<int> AnimationIndex;
        [UsedImplicitly] public PropertyBinding<string> ErrorTitle;
        [UsedImplicitly] public PropertyBinding<string> ErrorMessage;
        [UsedImplicitly] public PropertyBinding<int> ErrorCode;
        [UsedImplicitly] public PropertyBinding<bool> WarningMessage;

        private ErrorTypeConfiguration _currentError;
        private LocalizationService _locale;
        /// <summary>
        /// DisableLayers never disables this layer.
        /// </summary>
        private const int _mainLayer = 0;
        private Action _lastPopupCloseCallback;

        private bool _suspended;
        /// <summary>
        /// Lets ErrorHandler tell whether a ResetGame error arrives while the popup is already
        /// visible.
        /// </summary>
        private bool _isShowing;

        private void GetLocalizedLabels() {
            for (int i = 0; i < _errorConfigurations.Count; i++) {
                var config = _errorConfigurations[i];

                config.LocalizedMessage = _locale.Localize(config.Message);
                config.LocalizedTitle = _locale.Localize(config.Title);
            }
        }

        /// <summary>
        /// Subscribing in Awake rather than OnShow means errors are handled while the popup is
        /// hidden too. The matching removal is in OnDestroy.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            
            MessageRouter.AddListener<ErrorNotificationMessage>(ErrorHandler);

            _locale = ServiceFactory.Instance.Resolve<LocalizationService>();
            GetLocalizedLabels();
        }

        public override void OnShow() {
            _isShowing = true;
            
            // Covers a ResetGame error that was set before the popup became visible. ErrorHandler
            // covers one that arrives while the popup is shown.
            if (_currentError != null && _currentError.CloseOperation == ECloseOperation.ResetGame) {
                SuspendServiceCalls();
            }
        }
        
        public override void OnHide() {
            _isShowing = false;
            
            ResumeServiceCalls();
        }

        [UsedImplicitly]
        private void OnDestroy() {
            MessageRouter.RemoveListener<ErrorNotificationMessage>(ErrorHandler);
            ResumeServiceCalls();
        }
        
        private void SuspendServiceCalls() {
            _suspended = true;
        }

        private void ResumeServiceCalls() {
            if (!_suspended) {
                return;
            }

            _suspended = false;
        }

        public void ErrorHandler(ErrorNotificationMessage error) {
            //Lets force this behaviour to Override everything so we can show the server maintenance in case anything goes wrong
            if (error.Behaviour == EErrorBehaviour.MaintenanceMode) {
                UIManager.Instance.ChangeState("MAINTENANCE_POPUP");
                return;
            }

            // List.Find returns the first configuration with this Behaviour, or null if there is
            // none.
            var currentError = _errorConfigurations.Find(
                config => config.Behaviour == error.Behaviour
                );

            // Behaviours with no configuration are ignored: no popup is shown and the UI state
            // does not change.
            if (currentError == null) {
                return;
            }

            if (currentError.CloseOperation == ECloseOperation.ResetGame && _isShowing) {
                SuspendServiceCalls();
            }
            _currentError = currentError;

            // Warning styling applies to plain messages and forced updates, and to any error with
            // Info severity whatever its behaviour.
            var isWarningLabelMsg = error.Behaviour == EErrorBehaviour.Message ||
                                    error.Behaviour == EErrorBehaviour.ForceUpdate ||
                                    error.Severity == EErrorSeverity.Info;

            AnimationIndex.Value = currentError.AnimationIndex;
            // A title carried in the message is treated as a key and localized on the spot.
            // Otherwise the configuration's pre-localized title is used.
            ErrorTitle.Value = string.IsNullOrEmpty(error.Title) ? currentError.LocalizedTitle : _locale.Localize(error.Title);
            WarningMessage.Value = isWarningLabelMsg;
            ErrorCode.Value = error.Code;
            // The message's own text is used for warning-style errors, or when the configuration
            // has no message key. Otherwise the pre-localized configured message is shown.
            // Example: a Message behaviour always shows _locale.Localize(error.Message).
            ErrorMessage.Value = isWarningLabelMsg || string.IsNullOrEmpty(currentError.Message) ? _locale.Localize(error.Message) : currentError.LocalizedMessage;
            // Overwrites any earlier callback that never ran, so only the latest error's callback
            // fires on close.
            _lastPopupCloseCallback = error.OnCloseCallback;
            UIManager.Instance.ChangeState("ERROR");
        }

        public void OnCloseErrorPopup() {
            var services = ServiceFactory.Instance;
            
            // HasInstance is checked first, so closing still works when no GachaFacade is
            // registered.
            if (services.HasInstance<GachaFacade>()) {
                services.Resolve<GachaFacade>().ResetLock();
            }
            
            // If no error has been matched yet, closing falls back to a full game reset and skips
            // the close callback.
            if (_currentError == null) {
                AnalyticsManager.Instance.TrackClientReset("Current error is null", true);
                services.Resolve<PepeSceneManager>().ResetGame();
                return;
            }
            
            // Every branch except Nothing and ResetGame disables all non-main layers before moving
            // to a new state.
            switch (_currentError.CloseOperation) {
                case ECloseOperation.Nothing:
                    break;

                case ECloseOperation.ReturnToCityBuilder:
                    DisableLayers();
                    services.Resolve<PepeStateManager>().RequestStateChange(GameState.CityBuilder, null);
                    break;

                case ECloseOperation.ResetGame:
                    var msg = $"{_currentError.Title} Code:{ErrorCode.Value}";
                    AnalyticsManager.Instance.TrackClientReset(msg, true);
                    services.Resolve<PepeSceneManager>().ResetGame();
                    break;

                case ECloseOperation.ReturnToMatchmaking:
                    DisableLayers();
                    UIManager.Instance.ChangeState("PRIZE_BATTLE");
                    break;
                case ECloseOperation.ReturnToCrateAwardPopup:
                    var stateManager = services.Resolve<PepeStateManager>();
                    DisableLayers();
                    // During pranking it returns to the crate popup and resets the crate state. In
                    // any other game state it goes to the city builder.
                    if (stateManager.CurrentState == GameState.Pranking) {
                        UIManager.Instance.ChangeState("CRATES_POPUP");
                        MessageRouter.RaiseMessage(new UIMessages.ResetCrateStateMessage());
                    }
                    else {
                        UIManager.Instance.ChangeState("CITY_BUILDER");
                    }
                    break;
                default:
                    // Any new ECloseOperation value needs a case here, or closing the popup throws
                    // before the callback runs.
                    throw new ArgumentOutOfRangeException();
            }

            // The callback runs after the close operation and is then cleared, so it fires at most
            // once.
            if (_lastPopupCloseCallback != null) {
                _lastPopupCloseCallback();
                _lastPopupCloseCallback = null;
            }
        }

        /// <summary>
        /// This call is different from DisableLayer(layer) because this method traverses all registered layers
        /// </summary>
        private void DisableLayers() {
            // Several states can map to the same layer. The list makes sure each layer is disabled
            // only once. Example: states mapped to layers 0, 2 and 2 disable only layer 2, and
            // disable it once.
            var mappedLayers = new List<int>(UIManager.Instance.PossibleStateMap.Count);
            
            foreach (var stateMapping in UIManager.Instance.PossibleStateMap) {
                var layer = stateMapping.Value;
                if (layer == _mainLayer || mappedLayers.Contains(layer)) {
                    continue;
                }
                
                mappedLayers.Add(layer);
                UIManager.Instance.DisableLayer(layer);
            }
        }
    }
}
