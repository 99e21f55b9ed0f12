/*
 * Clears this object's TrailRenderer each time it is enabled, also in edit mode, so old trail
 * points are not drawn.
 */
using UnityEngine;

namespace Branevia.Pepe.Misc
{
    [ExecuteInEditMode]
    public class ClearTrailRenderer : MonoBehaviour
    {
        private TrailRenderer _trailRenderer;

        private void OnEnable()
        {
            if (_trailRenderer == null)
            {
                _trailRenderer = GetComponent<TrailRenderer>(); 
            }
            
            _trailRenderer.Clear();
        }
    }
}
