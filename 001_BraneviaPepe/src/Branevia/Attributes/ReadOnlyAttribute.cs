using UnityEngine;

namespace Branevia.Attributes
{
    /// <summary>
    /// Shows a serialized field in the inspector without letting it be edited.
    /// </summary>
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
