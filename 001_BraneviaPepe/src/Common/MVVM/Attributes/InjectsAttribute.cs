using System;

namespace Branevia.Pepe.Common.MVVM.Attributes
{
    /// <summary>
    /// The model types a view model takes through InjectObject.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class InjectsAttribute : Attribute
    {
        public readonly Type[] Types;

        public InjectsAttribute(params Type[] types)
        {
            Types = types;
        }
    }
}
