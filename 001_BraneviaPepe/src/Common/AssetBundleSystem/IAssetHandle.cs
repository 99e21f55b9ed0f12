/*
 * A loaded UnityEngine.Object with its asset path, and an Unload call that releases it.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.AssetBundleSystem
{
    public interface IAssetHandle
    {
        Object Asset { get; }
        string AssetPath { get; }
        void Unload();
    }
}
