/*
 * Advances the assigned particle system once at Start, children included and without restarting,
 * by one frame's unscaled delta.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    public class ParticleUnscaledTime : MonoBehaviour
    {
        public ParticleSystem Target;

        private void Start()
        {
            if (Target != null)
                Target.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
