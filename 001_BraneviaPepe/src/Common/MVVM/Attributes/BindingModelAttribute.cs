using System;

namespace Branevia.Pepe.Common.MVVM.Attributes
{
    /// <summary>
    /// Marks a model class that view models can inject, under the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BindingModelAttribute : Attribute
    {
        public readonly string Name;

        public BindingModelAttribute(string name = null)
        {
            Name = name;
        }
    }
}
