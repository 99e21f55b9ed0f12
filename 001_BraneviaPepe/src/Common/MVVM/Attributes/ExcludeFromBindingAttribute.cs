using System;

namespace Branevia.Pepe.Common.MVVM.Attributes
{
    /// <summary>
    /// Keeps a type, member or method out of what bindings and commands can reach by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class ExcludeFromBindingAttribute : Attribute
    {
    }
}
