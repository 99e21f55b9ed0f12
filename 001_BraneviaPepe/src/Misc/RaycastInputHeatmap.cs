/*
 * Stores a material, a color and a sorting value set in the Inspector; it has no behavior.
 */
using UnityEngine;

namespace Branevia.Pepe.Misc
{
    public class RaycastInputHeatmap : MonoBehaviour
    {
        [SerializeField]
        private Material _debugMaterial;
        [SerializeField]
        private Color _debugColor;
        public int _sorting = 1001;
    }
}
