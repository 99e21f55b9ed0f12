using Branevia.Pepe.Common.MVVM;

namespace Fenteria.Pepe.Common.MVVM
{
    /// <summary>
    /// A binding that also writes back: SendValue sets the bound property of the view model to the
    /// value the view chose.
    /// </summary>
    public class GetSetBinding : Binding
    {
        protected void SendValue(object val)
        {
            BindingInfo info = GetPropertyBindingByName();
            if (info == null)
            {
                return;
            }

            info.PropertyBindingInstance.GetType().GetProperty("Value").SetValue(info.PropertyBindingInstance, val, null);
        }
    }
}
