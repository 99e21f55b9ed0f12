/*
 * Registers its transform under Key in PositionReferenceCache on Awake and removes that key on
 * destroy; ReadOnlyAttribute is an empty marker attribute.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    public class PositionReference : MonoBehaviour
    {
        public string Key;

        private void Awake()
        {
            PositionReferenceCache.Instance.Register(Key, transform);
        }

        private void OnDestroy()
        {
            PositionReferenceCache.Instance.Unregister(Key);
        }
    }

    public class ReadOnlyAttribute : PropertyAttribute
    {
        public ReadOnlyAttribute()
        {
        }
    }
}
