// Stand-in for the Frictionless service container (Frictionless.ServiceFactory); see README.md.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Frictionless
{
    /// <summary>
    /// One instance per type: a registered singleton, or one made on first Resolve and kept.
    /// A component type is made on its own GameObject that outlives scene loads.
    /// </summary>
    public class ServiceFactory
    {
        private static ServiceFactory _instance;

        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        private readonly List<Component> _created = new List<Component>();

        public static ServiceFactory Instance
        {
            get { return _instance ?? (_instance = new ServiceFactory()); }
        }

        public void RegisterSingleton<T>(T instance) where T : class
        {
            _singletons[typeof(T)] = instance;
        }

        public bool HasInstance<T>() where T : class
        {
            return _singletons.ContainsKey(typeof(T));
        }

        /// <summary>
        /// The registered or kept instance of T; else a new one when T can be made (null for an
        /// interface or abstract class that nothing registered).
        /// </summary>
        public T Resolve<T>() where T : class
        {
            Type type = typeof(T);
            object instance;
            if (_singletons.TryGetValue(type, out instance))
            {
                return (T)instance;
            }
            if (type.IsInterface || type.IsAbstract)
            {
                return null;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var host = new GameObject(type.Name);
                UnityEngine.Object.DontDestroyOnLoad(host);
                var component = host.AddComponent(type);
                _created.Add(component);
                instance = component;
            }
            else
            {
                try
                {
                    instance = Activator.CreateInstance(type, true);
                }
                catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
                {
                    // The constructor's own exception, not the reflection wrapper around it.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            // A constructor may already have registered itself under T.
            object registered;
            if (_singletons.TryGetValue(type, out registered))
            {
                return (T)registered;
            }
            _singletons[type] = instance;
            return (T)instance;
        }

        /// <summary>
        /// With onlyExisting, the registered or kept instance of T, or null when there is none
        /// (nothing is made); else as Resolve&lt;T&gt;().
        /// </summary>
        public T Resolve<T>(bool onlyExisting) where T : class
        {
            if (!onlyExisting)
            {
                return Resolve<T>();
            }
            object instance;
            return _singletons.TryGetValue(typeof(T), out instance) ? (T)instance : null;
        }

        /// <summary>
        /// Forgets every instance but those that live across scenes (IMultiSceneSingleton);
        /// the components it made itself are destroyed with them.
        /// </summary>
        public void Reset()
        {
            var kept = new Dictionary<Type, object>();
            foreach (var pair in _singletons)
            {
                if (pair.Value is IMultiSceneSingleton)
                {
                    kept[pair.Key] = pair.Value;
                }
            }
            foreach (var component in _created.ToArray())
            {
                if (!(component is IMultiSceneSingleton))
                {
                    _created.Remove(component);
                    if (component != null)
                    {
                        UnityEngine.Object.Destroy(component.gameObject);
                    }
                }
            }
            _singletons.Clear();
            foreach (var pair in kept)
            {
                _singletons[pair.Key] = pair.Value;
            }
        }
    }
}
