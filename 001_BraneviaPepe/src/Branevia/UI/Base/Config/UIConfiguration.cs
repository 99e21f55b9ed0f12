using System.Collections.Generic;
using UnityEngine;

namespace Branevia.UI.Base.Config
{
    /// <summary>
    /// Declares UI states of one layer to the UIManager above it.
    /// </summary>
    public class UIConfiguration : MonoBehaviour
    {
        public int Layer;
        public List<string> States = new List<string>();
    }
}
