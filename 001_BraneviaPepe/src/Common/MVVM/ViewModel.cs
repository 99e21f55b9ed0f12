using System;
using System.Collections.Generic;
using System.Reflection;
using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
    /// <summary>
    /// Holds the bindable state of a view as PropertyBinding fields; the Binding components below
    /// it find those fields by name and follow their changes. The UI state machine calls OnShow,
    /// OnHide, SetData and the other hooks.
    /// </summary>
    public class ViewModel : MonoBehaviour
    {
        /// <summary>
        /// One bindable value. Setting a different value notifies the bound components; setting the
        /// same value (a number, a string, ...) again does not, and ForceBindingNotification sends the
        /// current one anyway. An object set again is sent again: the view models fill a list in place
        /// and set it again (PrankActionsViewModel), or set a list that a hidden view's list binding
        /// has emptied (CampaignActViewModel's stages).
        /// </summary>
        public class PropertyBinding<T> : IPropertyBinding
        {
            private T _value;

            public PropertyBinding()
            {
            }

            public PropertyBinding(T value)
            {
                _value = value;
            }

            public T Value
            {
                get { return _value; }
                set
                {
                    if ((typeof(T).IsValueType || typeof(T) == typeof(string)) && EqualityComparer<T>.Default.Equals(_value, value))
                    {
                        return;
                    }

                    _value = value;
                    ForceBindingNotification();
                }
            }

            public Type Type
            {
                get { return typeof(T); }
            }

            public event Action<object> OnPropertyChanged;

            public void ForceBindingNotification()
            {
                Action<object> handler = OnPropertyChanged;
                if (handler != null)
                {
                    handler(_value);
                }
            }
        }

        private const BindingFlags _fieldFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        private readonly List<InjectedObjectData> _injectedObjects = new List<InjectedObjectData>();
        private readonly List<Binding> _bindings = new List<Binding>();

        public Action OnHideEvent;

        /// <summary>
        /// Every PropertyBinding field left null by its declaration gets an instance, so bindings and
        /// code can use it from the start.
        /// </summary>
        public ViewModel()
        {
            for (Type type = GetType(); type != null && type != typeof(ViewModel); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(_fieldFlags | BindingFlags.DeclaredOnly))
                {
                    if (typeof(IPropertyBinding).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract
                        && field.FieldType.GetConstructor(Type.EmptyTypes) != null && field.GetValue(this) == null)
                    {
                        field.SetValue(this, Activator.CreateInstance(field.FieldType));
                    }
                }
            }
        }

        protected virtual void Awake()
        {
        }

        public virtual void OnShow()
        {
        }

        public virtual void OnHide()
        {
            Action handler = OnHideEvent;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// The data a view is shown with (a state's context, a collection's item).
        /// </summary>
        public virtual void SetData(object data)
        {
        }

        /// <summary>
        /// New data for a view that stays shown across a state change.
        /// </summary>
        public virtual void ResetData(object data)
        {
        }

        /// <summary>
        /// The state changed and this view stays shown.
        /// </summary>
        public virtual void OnTransition()
        {
        }

        /// <summary>
        /// Called once, when the UI has started: the UI's root view model (UIViewModel) calls it on every view model
        /// below it, hidden ones too.
        /// </summary>
        public virtual void OnUiInitialized()
        {
        }

        /// <summary>
        /// Makes the members of a model object bindable by name ("Name", "LevelData.Level"), and
        /// keeps the bindings up to date while the model notifies its changes.
        /// </summary>
        [ExcludeFromBinding]
        protected void InjectObject(object model)
        {
            if (model == null)
            {
                return;
            }

            _injectedObjects.Add(new InjectedObjectData(model));
            for (int i = 0; i < _bindings.Count; i++)
            {
                _bindings[i].Bind();
            }
        }

        internal void Register(Binding binding)
        {
            if (!_bindings.Contains(binding))
            {
                _bindings.Add(binding);
            }
        }

        internal void Unregister(Binding binding)
        {
            _bindings.Remove(binding);
        }

        /// <summary>
        /// A PropertyBinding field or property of this view model, or else a member of an injected
        /// model; names are matched ignoring case.
        /// </summary>
        internal IPropertyBinding FindPropertyBinding(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            FieldInfo field = GetType().GetField(name, flags);
            if (field != null && typeof(IPropertyBinding).IsAssignableFrom(field.FieldType))
            {
                return (IPropertyBinding)field.GetValue(this);
            }

            PropertyInfo property = GetType().GetProperty(name, flags);
            if (property != null && typeof(IPropertyBinding).IsAssignableFrom(property.PropertyType)
                && property.GetIndexParameters().Length == 0)
            {
                return (IPropertyBinding)property.GetValue(this, null);
            }

            for (int i = 0; i < _injectedObjects.Count; i++)
            {
                InjectedPropertyBinding injected = _injectedObjects[i].GetInjectedPropertyBinding(name);
                if (injected != null)
                {
                    return injected;
                }
            }

            return null;
        }

        /// <summary>
        /// The public method named by the last part of a dotted path; the parts before it are
        /// members walked from target ("Item.Buy" calls Buy on target.Item). targetObject is the
        /// object to invoke it on.
        /// </summary>
        public static MethodInfo FindMethod(Type type, object target, string methodName, out object targetObject)
        {
            targetObject = target;
            if (type == null || string.IsNullOrEmpty(methodName))
            {
                return null;
            }

            string[] path = methodName.Split('.');
            for (int i = 0; i < path.Length - 1; i++)
            {
                if (targetObject == null)
                {
                    return null;
                }

                FieldInfo field = type.GetField(path[i]);
                PropertyInfo property = field == null ? type.GetProperty(path[i]) : null;
                if (field != null)
                {
                    targetObject = field.GetValue(targetObject);
                    type = field.FieldType;
                }
                else if (property != null)
                {
                    targetObject = property.GetValue(targetObject, null);
                    type = property.PropertyType;
                }
                else
                {
                    return null;
                }

                if (targetObject != null)
                {
                    type = targetObject.GetType();
                }
            }

            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (method.Name == path[path.Length - 1] && !method.IsGenericMethodDefinition
                    && method.GetCustomAttributes(typeof(ExcludeFromBindingAttribute), true).Length == 0)
                {
                    return method;
                }
            }

            return null;
        }
    }
}
