using UnityEngine;

namespace Branevia.Attributes
{
    /// <summary>
    /// Edits a flags enum field as a set of toggles; showAll also lists the combined values.
    /// </summary>
    public class EnumFlagsAttribute : PropertyAttribute
    {
        public readonly bool ShowAll;

        public EnumFlagsAttribute(bool showAll = false)
        {
            ShowAll = showAll;
        }
    }
}
