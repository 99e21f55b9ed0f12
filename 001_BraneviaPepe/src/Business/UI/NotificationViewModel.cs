/*
 * Shows a string passed in through SetData, and any non-string data becomes null. The binding is
 * filled only in OnShow, so SetData must be called before the view is shown.
 */
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Business.UI {
    public class NotificationViewModel : ViewModel {
        public PropertyBinding<string> NotificationText;

        private string _data;

        public override void SetData(object data) {
            _data = data as string;
        }

        public override void OnShow() {
            base.OnShow();

            NotificationText.Value = _data;
        }
    }
}
