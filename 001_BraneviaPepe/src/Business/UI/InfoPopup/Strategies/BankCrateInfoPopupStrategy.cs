/*
 * Shows the info popup for a crate in a bank slot, choosing buttons and timers from the slot
 * status. OnShow fills the header and body through the base class and subscribes to crate contest
 * messages. A message for this bank replaces the crate data and redraws the view. Each redraw
 * first stops any running clock and price timer and resets the buttons, so only one state's
 * routines run at a time. OnHide frees the base icon instance, stops the routines and
 * unsubscribes.
 */
using Branevia.Messaging;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Revenge;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;

namespace Branevia.Pepe.Business.UI.InfoPopup.Strategies {
    
    public class BankCrateInfoPopupStrategy : BaseCrateInfoPopupStrategy {
        private const string _timeLimitOpeningLocKey = "info_button_opening";
        private const string _openLocKey = "character_screen_side_menu_open";
        /// <summary>
        /// Both routines are disposed and nulled by StopRoutines before a new state is set up.
        /// </summary>
        private AutomaticClockHelper _clockHelper;
        private TimedExecution _costToOpenExecution;
        /// <summary>
        /// CrateData on this context is replaced whenever a matching contest message arrives.
        /// </summary>
        private BankCrateInfoPopupContext _context;

        public BankCrateInfoPopupStrategy(LargeInfoPopupViewModel viewModel) : base(viewModel) {
            
        }

        public override void SetContext(object data) {
            _context = (BankCrateInfoPopupContext) data;
        }

        public override void OnShow() {
            SetupHeaderAndBody(_context.CrateData);
            UpdateContextSpecificView();

            // Paired with RemoveListener in OnHide; without it, the handler would keep firing
            // after the popup closes.
            MessageRouter.AddListener<CrateContestStateChangedMessage>(UpdateCrate);
        }

        public override void OnHide() {
            // Releases the crate icon instance held by the base class.
            base.OnHide();
            StopRoutines();
            MessageRouter.RemoveListener<CrateContestStateChangedMessage>(UpdateCrate);
        }

        private void UpdateContextSpecificView() {
            StopRoutines();
            _viewModel.ResetButtons();
            // Busy and Contested show an open button when the time has run out, or an opening
            // countdown otherwise. Lost and Revenge share the revenge timer. UnderAttack shows
            // only its button. Any other status leaves the buttons cleared.
            switch (_context.BankData.Status) {
                case BankSlotStatus.Contested:
                case BankSlotStatus.Busy:
                    if (_context.CrateData.TimeToOpenInSeconds <= 0) {
                        SetupOpenState();
                    } else {
                        SetupOpeningState();
                    }
                    break;
                case BankSlotStatus.Lost:
                case BankSlotStatus.Revenge: {
                    SetupRevengeState();
                    break;
                }
                case BankSlotStatus.UnderAttack: {
                    SetupUnderAttackState();
                    break;
                }
            }
        }

        private void UpdateCrate(CrateContestStateChangedMessage obj) {
            if (_context.BankData == null) {
                return;
            }
            
            // Ignores messages for other banks, matched by comparing local bank id to
            // PlayerItemId.
            if (obj.LocalBankId == _context.BankData.PlayerItemId) {
                _context.CrateData = new CrateDataInfo(obj.Crate);
                UpdateContextSpecificView();
            }
        }
        
        private void StopRoutines() {
            if (_clockHelper != null) {
                _clockHelper.Dispose();
                _clockHelper = null;
            }

            if (_costToOpenExecution != null) {
                _costToOpenExecution.Dispose();
                _costToOpenExecution = null;
            }
        }

        public override void OnCloseAction() {
            // Closing is tracked as an action that was not completed.
            TrackAnalyticsEvent(false);
        }

        private void TrackAnalyticsEvent(bool completedAction) {
            // The tracked name is the bank item name and the crate item name joined by a space.
            AnalyticsManager.Instance.TrackInfoButtonEvent(_context.BankData.GameItem.Name + " " + _context.CrateData.GameItem.Name, "bank_crate", completedAction, string.Empty);
        }

        public override void OnPrimaryAction() {
            // Busy and Contested close the layer and try to open the crate on the next frame. Lost
            // disables the button and raises an already-opened warning on the next frame. Revenge
            // disables the button until matchmaking answers. Other statuses do nothing.
            switch (_context.BankData.Status) {
                case BankSlotStatus.Busy:
                case BankSlotStatus.Contested: {
                    UIManager.Instance.DisableLayer(1);
                    EventProxy.InvokeNextFrame(TryOpenCrate);
                    break;
                }
                case BankSlotStatus.Lost: {
                    _viewModel.PrimaryButtonInteractable.Value = false;
                    EventProxy.InvokeNextFrame(ForceCrateAlreadyOpenError);
                    break;
                }
                case BankSlotStatus.Revenge: {
                    _viewModel.PrimaryButtonInteractable.Value = false;
                    var matchMakingFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
                    matchMakingFacade.SelectRaidTarget(_context.BankData.GetCrate(), OnRaidTargetSelectedResponse);
                    break;
                }
            }
        }

        private void ForceCrateAlreadyOpenError() {
            // A warning with code 0 that does not send the player back to the city builder.
            var errorMessage = new Core.PepePlatform.Events.ErrorNotificationMessage {
                Behaviour = Core.PepePlatform.Events.EErrorBehaviour.CrateAlreadyOpened,
                Code = 0,
                Severity = Core.PepePlatform.Events.EErrorSeverity.Warning,
                ReturnToCityBuilder = false
            };

            MessageRouter.RaiseMessage(errorMessage);
        }

        private void OnRaidTargetSelectedResponse(bool isReady) {
            // When a target is ready, the layer closes and the attackers screen opens on the next
            // frame. Otherwise, the status view is rebuilt.
            if (isReady) {
                UIManager.Instance.DisableLayer(1);
                EventProxy.InvokeNextFrame(GoToSetAttackersScreen);
            } else {
                UpdateContextSpecificView();
            }
        }

        private void GoToSetAttackersScreen() {
            // The third argument is true only when the slot status is Revenge.
            UIManager.Instance.ChangeState("SET_ATTACKERS", false, _context.BankData.Status == BankSlotStatus.Revenge);
        }

        private void TryOpenCrate() {
            // The remaining time is rechecked when the open runs. A finished timer uses the normal
            // open; otherwise the instant open is used, whose gem price the opening state shows.
            // On failure the view is redrawn.
            if (_context.CrateData.TimeToOpenInSeconds <= 0) {
                if (!_context.OpenCrate()) {
                    UpdateContextSpecificView();
                }
            } else {
                if (!_context.OpenInstantCrate()) {
                    UpdateContextSpecificView();
                }
            }
        }

        private void SetupOpenState() {
            _viewModel.IsTimedEvent.Value = false;
            _viewModel.EnableYellowButton.Value = true;
            var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            _viewModel.YellowButtonText.Value = localizationService.Localize(_openLocKey);
        }

        private void SetupOpeningState() {
            _viewModel.EnableConversionButton.Value = true;
            _viewModel.EnableHeaderOnConversionButton.Value = true;
            _viewModel.CostIconBinding.Value = _viewModel.GemIcon;
        
            var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            _viewModel.IsTimedEvent.Value = true;
            _viewModel.TimeLimitLabel.Value = localizationService.Localize(_timeLimitOpeningLocKey);
            // The clock writes into the view model's Timer and is given UpdateContextSpecificView
            // as its callback.
            _clockHelper = new AutomaticClockHelper(_viewModel.Timer, UpdateContextSpecificView, null);
            _clockHelper.SetRemainingTime(_context.CrateData.TimeToOpenInSeconds);
            _clockHelper.Start();

            // The price is written at once, then re-read by a repeating timed execution with a 1f
            // interval, so the label follows CostToOpen as it changes.
            UpdateCrateCostToOpen();
            _costToOpenExecution = TimedExecution.StartNew(UpdateCrateCostToOpen, 1f);
        }

        private void UpdateCrateCostToOpen() {
            _viewModel.Price.Value = _context.CrateData.CostToOpen.ToString();
        }

        private void SetupRevengeState() {
            _viewModel.IsTimedEvent.Value = true;
            _viewModel.EnableRevengeButton.Value = true;
            
            // Prefers the matchmaking entry's TimeToOpen when one is present, otherwise the
            // crate's own time.
            var timeToOpen = _context.MatchmakingEntry != null ? _context.MatchmakingEntry.TimeToOpen : _context.CrateData.TimeToOpenInSeconds;

            _clockHelper = new AutomaticClockHelper(_viewModel.Timer, UpdateContextSpecificView, null);
            _clockHelper.SetRemainingTime(timeToOpen);
            _clockHelper.Start();
        }

        private void SetupUnderAttackState() {
            // This state runs no timer.
            _viewModel.IsTimedEvent.Value = false;
            _viewModel.EnableUnderAttackButton.Value = true;
        }
    }
}
