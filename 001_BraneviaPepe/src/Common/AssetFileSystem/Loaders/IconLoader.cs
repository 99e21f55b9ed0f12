using System;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Assets;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Branevia.Pepe.Common.AssetFileSystem.Loaders
{
    /// <summary>
    /// The default icon loader: an icon path loads through the asset loader, and an icon already
    /// in the icons list is handed over as it is.
    /// </summary>
    public class IconLoader : IIconLoader
    {
        /// <summary>
        /// A handle to an icon that is already loaded; unloading it leaves the icon alone.
        /// </summary>
        private class LoadedIconHandle : IAssetHandle
        {
            public LoadedIconHandle(string name, Object icon)
            {
                AssetPath = name;
                Asset = icon;
            }

            public Object Asset { get; private set; }

            public string AssetPath { get; private set; }

            public void Unload()
            {
                Asset = null;
            }
        }

        public IAssetHandle LoadIconFromAssetPath(string assetPath, Action<IAssetHandle> callback)
        {
            return AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(assetPath, callback);
        }

        public IAssetHandle LoadIconFromIconsList(string itemName, Sprite icon, Action<IAssetHandle> callback)
        {
            LoadedIconHandle handle = new LoadedIconHandle(itemName, icon);
            if (callback != null)
            {
                callback(handle);
            }

            return handle;
        }
    }
}
