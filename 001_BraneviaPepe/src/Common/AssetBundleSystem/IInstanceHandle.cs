/*
 * A handle to an instance of a UnityEngine.Object subtype, with an id and a Free call; T is
 * covariant.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.AssetBundleSystem
{
    public interface IInstanceHandle<out T> where T : Object
    {
        string Id { get; }
        T Instance { get; }

        void Free();
    }
}
