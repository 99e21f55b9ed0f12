using System;

namespace Branevia.UI.Base
{
    /// <summary>
    /// Marks a string field that names a UI state.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class UIStateAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a field that names UI states of popups.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AsUIStatePopupAttribute : Attribute
    {
    }
}
