using UnityEngine;

/// <summary>
/// This script when added to a GameObject will prevent Ralvira from taking into account the GameObject for the purposes of
/// Ralvira testing. For example, if an object has the RalviraIgnore script, but has no selectable components (hence not
/// normally testable by Ralvira) it will just be ignored by Ralvira and no Ralvira FE popup will be generated. This generally
/// won't be required, but could be useful if some of your UI scripts do some introspection on the set of selectable components
/// and might be influenced by the addition of components added dynamically by Ralvira.
/// </summary>
namespace Ralvira
{
    /// <summary>
    /// Marker only; it has no members, so all behaviour is in whatever code looks for it.
    /// </summary>
    public class RalviraIgnore : MonoBehaviour
    {

    }
}
