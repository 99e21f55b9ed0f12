using System;

namespace Branevia.Pepe.Common.MVVM.Attributes
{
    /// <summary>
    /// The value types a binding component accepts from the property it is bound to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class BindingTypesAttribute : Attribute
    {
        public readonly Type[] Types;

        public BindingTypesAttribute(params Type[] types)
        {
            Types = types;
        }
    }
}
