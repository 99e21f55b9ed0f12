/*
 * Binds the string passed to SetData to AgeChoice; the cast throws for non-string data.
 */
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Business.UI.COPPA {
    public class AgeChoiceViewModel : ViewModel {
        public PropertyBinding<string> AgeChoice;

        public override void SetData(object data) {
            AgeChoice.Value = (string)data;
        }
    }
}
