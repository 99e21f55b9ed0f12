/*
 * Loads an icon either from an asset path or from an item name with a Sprite, returning an
 * IAssetHandle and also passing one to a callback.
 */
using System;

using Branevia.Pepe.Common.AssetBundleSystem;

using UnityEngine;

namespace Branevia.Pepe.Common.Assets
{
    public interface IIconLoader
    {
        IAssetHandle LoadIconFromAssetPath(string assetPath, Action<IAssetHandle> callback);
        IAssetHandle LoadIconFromIconsList(string itemName, Sprite icon, Action<IAssetHandle> callback);
    }
}
