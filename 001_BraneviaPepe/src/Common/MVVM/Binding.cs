using System.Reflection;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
    /// <summary>
    /// What a binding is bound to: the named property of its view model.
    /// </summary>
    public class BindingInfo
    {
        public string PropertyName;
        public IPropertyBinding PropertyBindingInstance;
    }

    /// <summary>
    /// A component that shows one property of the nearest view model above it (itself included):
    /// Awake finds the property named by _bindingPropertyName and hands its value to SetValue, and
    /// so does every later change of it, until the component is destroyed.
    /// </summary>
    public class Binding : MonoBehaviour
    {
        [SerializeField]
        protected string _bindingPropertyName;

        protected ViewModel _viewModel;
        protected BindingInfo _bindingInfo;

        private IPropertyBinding _subscribed;

        protected virtual void Awake()
        {
            _viewModel = GetComponentInParent<ViewModel>();
            if (_viewModel == null)
            {
                Debug.LogWarning("Binding " + name + " has no ViewModel above it", this);
                return;
            }

            _viewModel.Register(this);
            Bind();
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
            Unsubscribe();
            if (_viewModel != null)
            {
                _viewModel.Unregister(this);
            }
        }

        protected virtual void SetValue(object val)
        {
        }

        /// <summary>
        /// The property this binding is bound to, looked up on its view model.
        /// </summary>
        public BindingInfo GetPropertyBindingByName(bool logWarning = true)
        {
            IPropertyBinding propertyBinding = _viewModel != null ? _viewModel.FindPropertyBinding(_bindingPropertyName) : null;
            if (propertyBinding == null)
            {
                if (logWarning)
                {
                    Debug.LogWarning("Binding " + name + " found no property '" + _bindingPropertyName + "'", this);
                }

                return null;
            }

            return new BindingInfo { PropertyName = _bindingPropertyName, PropertyBindingInstance = propertyBinding };
        }

        /// <summary>
        /// Follows the named property (again, when the view model gained injected models) and sets
        /// its current value.
        /// </summary>
        internal void Bind()
        {
            BindingInfo info = GetPropertyBindingByName(false);
            if (info == null || info.PropertyBindingInstance == _subscribed)
            {
                return;
            }

            Unsubscribe();
            _bindingInfo = info;
            _subscribed = info.PropertyBindingInstance;
            _subscribed.OnPropertyChanged += OnPropertyChanged;

            PropertyInfo valueProperty = _subscribed.GetType().GetProperty("Value");
            SetValue(valueProperty != null ? valueProperty.GetValue(_subscribed, null) : null);
        }

        private void Unsubscribe()
        {
            if (_subscribed != null)
            {
                _subscribed.OnPropertyChanged -= OnPropertyChanged;
                _subscribed = null;
            }
        }

        private void OnPropertyChanged(object value)
        {
            SetValue(value);
        }
    }
}
