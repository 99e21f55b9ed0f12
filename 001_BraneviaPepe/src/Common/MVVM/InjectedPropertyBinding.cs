/*
 * Reflection-based binding layer between model objects and views. BindingModelInjector walks a
 * type's public instance fields and properties recursively and yields one InjectedPropertyBinding
 * per member, named by a dotted path such as "LevelData.Level". InjectedObjectData attaches these
 * bindings to one target object and reads their values at once. It also subscribes to the target
 * when it is IModelObservable, and on each OnDataChanged re-reads every value so each binding
 * raises OnPropertyChanged. Dispose ends the subscription.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Branevia.Pepe.Common.MVVM.Attributes;

namespace Branevia.Pepe.Common.MVVM
{

    /// <summary>
    /// One bound value: either a member reached by walking _path from a root object or, with the
    /// name-and-object constructor, the root object itself.
    /// </summary>
    public class InjectedPropertyBinding : IPropertyBinding
    {
        public readonly string FullName;
        readonly FieldInfo _field;
        readonly PropertyInfo _property;
        readonly string[] _path;

        public InjectedPropertyBinding(MemberInfo memberInfo, string prefix = "")
        {
            _field = memberInfo as FieldInfo;
            _property = memberInfo as PropertyInfo;

            if (_field != null)
            {
                FullName = prefix + _field.Name;
                Type = _field.FieldType;
            }
            else if (_property != null)
            {
                FullName = prefix + _property.Name;
                Type = _property.PropertyType;
            }

            // For FullName "LevelData.XpData.CurrentXp" the path is LevelData, XpData, CurrentXp;
            // only the leading segments are walked, and the last is read through _field or
            // _property.
            _path = FullName.Split('.');
        }

        /// <summary>
        /// Root binding: no member and no path, so UpdateValue passes on whatever object it
        /// receives.
        /// </summary>
        public InjectedPropertyBinding(string name, object injectedObject)
        {
            FullName = name;
            Type = injectedObject.GetType();
        }

        public Type Type { get; private set; }
        public object Value { get; private set; }

        /// <summary>
        /// Raises OnPropertyChanged on every call, even when the value has not changed.
        /// </summary>
        public void UpdateValueDirectly(object targetValue)
        {
            Value = targetValue;
            if (OnPropertyChanged != null)
                OnPropertyChanged(Value);
        }

        public void UpdateValue(object targetObject)
        {
            if (_path != null)
            {
                // Each intermediate segment is looked up by name on the current object's runtime
                // type, field first and then property; a segment matching neither leaves the
                // object as it is.
                for (int i = 0; i < _path.Length - 1; i++)
                {
                    if (targetObject == null)
                        break;

                    var field = targetObject.GetType().GetField(_path[i]);
                    var property = targetObject.GetType().GetProperty(_path[i]);

                    if (field != null)
                        targetObject = field.GetValue(targetObject);
                    else if (property != null)
                        targetObject = property.GetValue(targetObject, null);
                }
            }

            // A null anywhere along the path ends the update without changing Value or raising the
            // event.
            if (targetObject == null)
                return;
            if (_field != null)
                UpdateValueDirectly(_field.GetValue(targetObject));
            else if (_property != null)
                UpdateValueDirectly(_property.GetValue(targetObject, null));
            else
                UpdateValueDirectly(targetObject);
        }

        public event Action<object> OnPropertyChanged;
    }

    public class InjectedObjectData : IModelObserver, IDisposable
    {
        public List<InjectedPropertyBinding> InjectedPropertyBindings;
        public InjectedPropertyBinding InjectedRootPropertyBinding;

        public InjectedObjectData(object target, string rootName = null)
            : this(target, rootName, null)
        {
        }

        public InjectedObjectData(object target, IEnumerable<InjectedPropertyBinding> existingBindings)
            : this(target, null, existingBindings)
        {
        }

        public InjectedObjectData(object target, string rootName, IEnumerable<InjectedPropertyBinding> existingBindings)
        {
            TargetObject = target;
            // Targets that are not IModelObservable are not subscribed, so their values are read
            // only here.
            if (ObservableObject != null)
            {
                ObservableObject.Subscribe(this);
            }

            InjectedPropertyBindings = new List<InjectedPropertyBinding>();
            if (existingBindings != null)
                InjectedPropertyBindings.AddRange(existingBindings);

            var typeBindings = BindingModelInjector.GetInjectedPropertyBindingsForType(target.GetType());
            foreach (var typeBinding in typeBindings)
            {
                // Bindings passed in keep priority: a type binding is added only if no existing
                // binding has the same name, ignoring case.
                if (!InjectedPropertyBindings.Any(binding => binding.FullName.Equals(typeBinding.FullName, StringComparison.OrdinalIgnoreCase)))
                {
                    InjectedPropertyBindings.Add(typeBinding);
                }
            }

            for (int i = 0; i < InjectedPropertyBindings.Count; i++)
            {
                InjectedPropertyBindings[i].UpdateValue(target);
            }

            // The optional root binding is added after all others and starts with the target
            // itself as its value.
            if (!string.IsNullOrEmpty(rootName))
            {
                var rootBinding = new InjectedPropertyBinding(rootName, target);
                InjectedPropertyBindings.Add(rootBinding);
                rootBinding.UpdateValueDirectly(target);
            }
        }

        public object TargetObject { get; private set; }

        public IModelObservable ObservableObject
        {
            get { return TargetObject as IModelObservable; }
        }

        /// <summary>
        /// Linear, case-insensitive search by full name; returns null when nothing matches.
        /// </summary>
        public InjectedPropertyBinding GetInjectedPropertyBinding(string propertyName)
        {
            for (int i = 0; i < InjectedPropertyBindings.Count; i++)
            {
                if (InjectedPropertyBindings[i].FullName.Equals(propertyName, StringComparison.OrdinalIgnoreCase))
                    return InjectedPropertyBindings[i];
            }
            return null;
        }

        public void Dispose()
        {
            if (ObservableObject != null)
            {
                ObservableObject.Unsubscribe(this);
            }
        }

        /// <summary>
        /// data is the object that changed, which BaseModelBinding passes as itself, so every path
        /// is resolved again from that root.
        /// </summary>
        public void OnDataChanged(object data)
        {
            for (int i = 0; i < InjectedPropertyBindings.Count; i++)
            {
                InjectedPropertyBindings[i].UpdateValue(data);
            }
        }
    }

    public class BindingModelInjector
    {
        const BindingFlags _bindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy;

        /// <summary>
        /// Types in namespaces starting with these prefixes, ignoring case, still get a binding for
        /// the member itself but are not expanded, so an int or a List field yields no child
        /// bindings.
        /// </summary>
        public static readonly string[] DontRecurseNamespacepPrefixes = new[]
                {
                    "Unity",
                    "System",
                    "Facebook",
                };

        /// <summary>
        /// Types being expanded along the current recursion path; a type that refers back to one of
        /// them is not expanded again, which stops endless recursion. This is shared static state.
        /// </summary>
        static readonly Stack<Type> _recursedTypes = new Stack<Type>();

        public static List<InjectedPropertyBinding> GetInjectedPropertyBindingsForType(Type type)
        {
            return GetInjectedPropertyBindingsForType(type, string.Empty, null);
        }

        /// <summary>
        /// result is null only on the outermost call; nested calls append to the same list, and
        /// only the outermost call sorts it by FullName.
        /// </summary>
        public static List<InjectedPropertyBinding> GetInjectedPropertyBindingsForType(Type type, string prefix, List<InjectedPropertyBinding> result)
        {
            bool wasNull = false;
            if (result == null)
            {
                wasNull = true;
                result = new List<InjectedPropertyBinding>();
            }

            if (_recursedTypes.Contains(type))
                return result;

            if (type == null)
                return result;

            if (DontRecurseNamespacepPrefixes.Any(namespacePrefix => type.Namespace != null && type.Namespace.StartsWith(namespacePrefix, StringComparison.OrdinalIgnoreCase)))
                return result;

            if (type.GetCustomAttributes(typeof(ExcludeFromBindingAttribute), true).Length > 0)
                return result;

            _recursedTypes.Push(type);

            foreach (FieldInfo field in type.GetFields(_bindingFlags))
            {
                if (field.GetCustomAttributes(typeof(ExcludeFromBindingAttribute), true).Length > 0)
                    continue;

                if (field.GetCustomAttributes(typeof(ObsoleteAttribute), true).Length > 0)
                    continue;

                // The member's own binding is added before its children, so "LevelData" comes
                // before "LevelData.Level".
                result.Add(new InjectedPropertyBinding(field, prefix));
                GetInjectedPropertyBindingsForType(field.FieldType, prefix + field.Name + ".", result);
            }

            foreach (PropertyInfo property in type.GetProperties(_bindingFlags))
            {
                // Indexers are skipped because they cannot be read without arguments.
                if (property.GetIndexParameters().Length > 0)
                    continue;

                if (property.GetCustomAttributes(typeof(ExcludeFromBindingAttribute), true).Length > 0)
                    continue;

                if (property.GetCustomAttributes(typeof(ObsoleteAttribute), true).Length > 0)
                    continue;

                result.Add(new InjectedPropertyBinding(property, prefix));
                GetInjectedPropertyBindingsForType(property.PropertyType, prefix + property.Name + ".", result);
            }

            _recursedTypes.Pop();

            if (wasNull)
            {
                result = result.OrderBy(x => x.FullName).ToList();
            }

            return result;
        }
    }
}
