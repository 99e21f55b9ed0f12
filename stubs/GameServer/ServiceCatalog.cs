// Stand-in for the game's server: the service paths of the client library and the structs that each one carries.
using System;
using System.Collections.Generic;
using System.Reflection;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Executor;
using Pepe.Client.Services.Common.Model;

namespace GameServer
{
    /// <summary>
    /// Every request class of the client library (Pepe.Client.Services.Service.*), read off the library itself:
    /// the path it is posted to, the struct it sends and the struct it is answered with.
    /// </summary>
    public sealed class ServiceCatalog
    {
        public sealed class Entry
        {
            public string Path;
            public Type RequestClass;
            /// <summary>The struct of the body; null when the request sends none (or only a TBase).</summary>
            public Type Body;
            public Type Answer;
        }

        private readonly Dictionary<string, Entry> _byPath = new Dictionary<string, Entry>(StringComparer.Ordinal);
        private readonly Dictionary<Type, Entry> _byClass = new Dictionary<Type, Entry>();

        public ServiceCatalog()
        {
            foreach (Type type in typeof(PepePlatformFacade).Assembly.GetTypes())
            {
                if (type.IsAbstract || type.IsGenericTypeDefinition || !typeof(Request).IsAssignableFrom(type) ||
                    type.Namespace == null || !type.Namespace.StartsWith("Pepe.Client.Services.Service", StringComparison.Ordinal))
                {
                    continue;
                }

                var entry = new Entry { RequestClass = type };
                for (Type b = type.BaseType; b != null && entry.Answer == null; b = b.BaseType)
                {
                    if (!b.IsGenericType) continue;
                    Type definition = b.GetGenericTypeDefinition();
                    Type[] arguments = b.GetGenericArguments();
                    if (definition == typeof(Request<,,>))
                    {
                        entry.Body = arguments[0].IsInterface ? null : arguments[0];
                        entry.Answer = arguments[1];
                    }
                    else if (definition == typeof(Request<,>))
                    {
                        entry.Answer = arguments[0];
                    }
                }

                ConstructorInfo constructor = type.GetConstructors()[0];
                ParameterInfo[] parameters = constructor.GetParameters();
                var arguments0 = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    arguments0[i] = parameters[i].ParameterType.IsValueType ? Activator.CreateInstance(parameters[i].ParameterType) : null;
                }

                entry.Path = ((Request)constructor.Invoke(arguments0)).ServicePath;
                _byPath[entry.Path] = entry;
                _byClass[type] = entry;
            }
        }

        public Entry ByPath(string path)
        {
            Entry entry;
            return _byPath.TryGetValue(path, out entry) ? entry : null;
        }

        public Entry ByClass(Type requestClass)
        {
            return _byClass[requestClass];
        }
    }
}
