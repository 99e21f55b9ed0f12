/*
 * Shows a generic message popup from a GenericMessagePopupData. SetData copies the title, message
 * and close-button flag into bindings, and the OK and close handlers run the caller's callback and
 * then dismiss the popup.
 */
using System;
using System.Linq;
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base;
using Branevia.UI.Base.Config;

namespace Branevia.Pepe.Business.UI
{
    public class GenericMessagePopupData
    {
        public string Title;
        public string Message;
        public Action OnOkButtonClick;
        public Action OnCloseButtonClick;
        public bool HasCloseButton;
    }

    public class GenericMessagePopupViewModel : ViewModel
    {
        #region Private members
        private GenericMessagePopupData _popupData;
        private static readonly int _popupLayer = 1;
        #endregion

        #region Properties
        public PropertyBinding<string> Title;
        public PropertyBinding<string> Message;
        public PropertyBinding<bool> HasCloseButton;
        #endregion

        #region ViewModel
        public override void SetData(object data)
        {
            // Stored for the button handlers, which read its callbacks later.
            _popupData = data as GenericMessagePopupData;

            base.SetData(data);

            Title.Value = _popupData.Title;
            Message.Value = _popupData.Message;
            HasCloseButton.Value = _popupData.HasCloseButton;
        }

        #endregion

        #region Callbacks
        public void OnOkButtonClick()
        {
            //call data action
            _popupData?.OnOkButtonClick?.Invoke();

            DismissPopup();
        }

        public void OnCloseButtonClick()
        {
            _popupData?.OnCloseButtonClick?.Invoke();

            DismissPopup();
        }
        
        #endregion

        #region Implementation
        private void DismissPopup()
        {
            // Clearing the data means a second click after dismissal invokes no callback.
            _popupData = null;
            var viewConfiguration = GetComponent<ViewConfiguration>();

            // The popup layer is disabled only when a current UI state is among the states this
            // view is configured to show on.
            if (UIManager.Instance.CurrentStates.Any(i => viewConfiguration.ShowOnStateList.Contains(i)))
            {
                UIManager.Instance.DisableLayer(_popupLayer);
            }   
        }
        #endregion
    }
}
