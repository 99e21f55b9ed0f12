using System.Collections.Generic;
using UnityEngine;

namespace Branevia.UI.Base.Config
{
    /// <summary>
    /// Makes its game object a view of the UIManager above it, shown in the listed states.
    /// </summary>
    public class ViewConfiguration : MonoBehaviour
    {
        public List<string> ShowOnStateList = new List<string>();
    }
}
