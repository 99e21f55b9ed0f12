using UnityEngine;

namespace Branevia.UI.View
{
    /// <summary>
    /// Marks a view that has no content of its own (a state that only hides others).
    /// </summary>
    public class EmptyView : MonoBehaviour
    {
    }
}
