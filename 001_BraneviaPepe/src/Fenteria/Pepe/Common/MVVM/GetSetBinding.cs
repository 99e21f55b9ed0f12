using Branevia.Pepe.Common.MVVM;

namespace Fenteria.Pepe.Common.MVVM
{
    /// <summary>
    /// A binding that also writes back, through the view model's pair of methods of the bound name
    /// ("CurrentSortingOption": GetCurrentSortingOption, SetCurrentSortingOption): it shows what Get returns,
    /// read after the view model's show has filled the view (LateUpdate), and SendValue hands the value the
    /// view chose to Set.
    /// </summary>
    public class GetSetBinding : Binding
    {
        protected virtual void LateUpdate()
        {
            if (_viewModel != null) SetValue(Call("Get"));
        }

        protected void SendValue(object val)
        {
            Call("Set", val);
        }

        private object Call(string prefix, params object[] arguments)
        {
            return _viewModel.GetType().GetMethod(prefix + _bindingPropertyName)?.Invoke(_viewModel, arguments);
        }
    }
}
