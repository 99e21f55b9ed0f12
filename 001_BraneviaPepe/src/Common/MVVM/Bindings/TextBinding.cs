using Branevia.Pepe.Common.MVVM.Attributes;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    /// <summary>
    /// Shows the bound value as the text of its Text component.
    /// </summary>
    [BindingTypes(typeof(string))]
    public class TextBinding : BaseTextBinding
    {
        protected override void SetValue(object val)
        {
            SetText(val != null ? val.ToString() : null);
        }
    }
}
