/*
 * Static info popup for a crate outside a bank. It shows the header and body through the base
 * class, and shows the time to open once as fixed text with no running clock, along with the gem
 * price. Its primary action closes the layer and tries an instant open on the next frame.
 * Analytics record a completed action only when that open succeeds.
 */
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;

namespace Branevia.Pepe.Business.UI.InfoPopup.Strategies {
    
    public sealed class CrateInfoPopupStrategy : BaseCrateInfoPopupStrategy {
        private const string _timeLimitLocKey = "info_btn_delivery_open_time";
        private CrateInfoPopupContext _context;
        
        public CrateInfoPopupStrategy(LargeInfoPopupViewModel viewModel) : base(viewModel) { }
        
        public override void SetContext(object data) {
            _context = (CrateInfoPopupContext)data;
        }
        
        public override void OnShow() {
            // SetupHeaderAndBody also sets Layout to Simple.
            _viewModel.Layout.Value = EInfoPopupLayout.Simple;
            SetupHeaderAndBody(_context.CrateData);
            
            _viewModel.EnableConversionButton.Value = true;
            _viewModel.EnableHeaderOnConversionButton.Value = true;
            _viewModel.CostIconBinding.Value = _viewModel.GemIcon;

            var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            _viewModel.IsTimedEvent.Value = true;
            _viewModel.TimeLimitLabel.Value = localizationService.Localize(_timeLimitLocKey);
            // Formatted once when the popup is shown, so the value does not count down while it
            // stays open.
            _viewModel.Timer.Value = TimeFormat.FormatTime(_context.CrateData.TimeToOpenInSeconds, localizationService);
            _viewModel.EnableConversionButton.Value = true;
            _viewModel.EnableHeaderOnConversionButton.Value = true;
            _viewModel.CostIconBinding.Value = _viewModel.GemIcon;
            // The price is read once when shown and is not refreshed afterwards.
            _viewModel.Price.Value = _context.CrateData.CostToOpen.ToString();
        }

        public override void OnCloseAction() {
            // Closing is tracked as not completed.
            TrackAnalyticsEvent(false);
        }

        private void TrackAnalyticsEvent(bool completedAction) {
            AnalyticsManager.Instance.TrackInfoButtonEvent(_context.CrateData.GameItem.Name, "popup_crate", completedAction, string.Empty);
        }
        
        public override void OnPrimaryAction() {
            // Closes the popup layer first and defers the open to the next frame.
            UIManager.Instance.DisableLayer(1);
            EventProxy.InvokeNextFrame(TryOpenCrate);
        }

        private void TryOpenCrate() {
            // Only a successful open is tracked; a failed one leaves no analytics event and no
            // redraw.
            if (_context.OpenInstantCrate()) {
                TrackAnalyticsEvent(true);
            }
        }
    }
}
