/*
 * Holds the string given to SetData and copies it into the Text binding on show. Data that is not
 * a string becomes null text.
 */
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Business.UI.Common
{
    public class SimpleTextViewModel : ViewModel
    {
        private string _text;

        public PropertyBinding<string> Text;

        public SimpleTextViewModel()
        {
        }

        public override void SetData(object data)
        {
            base.SetData(data);
            _text = data as string;
        }

        public override void OnShow()
        {
            base.OnShow();

            Text.Value = _text;
        }
    }
}
