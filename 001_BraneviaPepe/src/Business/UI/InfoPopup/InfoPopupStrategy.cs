/*
 * Abstract base for popup behaviours that share one view model. Subclasses must implement the
 * primary action and context setup, while the show, hide, secondary, close and navigation hooks
 * default to doing nothing.
 */
namespace Branevia.Pepe.Business.UI.InfoPopup
{
    public abstract class InfoPopupStrategy
    {
        protected readonly LargeInfoPopupViewModel _viewModel;

        protected InfoPopupStrategy(LargeInfoPopupViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public virtual void OnShow() { }
        public virtual void OnHide() { }
        public abstract void OnPrimaryAction();
        public virtual void OnSecondaryAction() { }
        public virtual void OnCloseAction() { }
        public virtual void OnNavigationLeft() { }
        public virtual void OnNavigationRight() { }
        public virtual void OnNavigationUp() { }
        public virtual void OnNavigationDown() { }
        /// <summary>
        /// Data arrives as an untyped object, so each subclass must interpret it itself.
        /// </summary>
        public abstract void SetContext(object data);
    }
}
