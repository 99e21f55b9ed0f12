using UnityEngine;

namespace Branevia.UI.View
{
    /// <summary>
    /// Marks the root of a view's content, so tools that strip view models leave it.
    /// </summary>
    public class PepeView : MonoBehaviour
    {
    }
}
