/*
 * Asset with hold settings that HoldBinding uses instead of its own fields.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CustomBindings
{
    [CreateAssetMenu]
    public class HoldBindingDataProvider : ScriptableObject
    {
        public bool AlsoInvokeOnRelease;
        public float HoldDuration = 0.6f;
    }
}
