/*
 * Treats a bound string as a localization key and displays its translation; null or empty values
 * show empty text without a lookup.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
namespace Branevia.Pepe.Common.MVVM.Bindings {
    [BindingTypes(typeof (string))]
    public class LocalizedTextBinding : TextBinding {
        public LocalizedTextBinding() {
        }
        protected override void SetValue(object obj) {
            if (obj == null) {
                base.SetValue(string.Empty);
                return;
            }
            // Any non-null value is converted with ToString and used as the key.
            var text = obj.ToString();
            if (string.IsNullOrEmpty(text)) {
                base.SetValue(string.Empty);
                return;
            }
            base.SetValue(_localization.Localize(text));
        }
    }
}
