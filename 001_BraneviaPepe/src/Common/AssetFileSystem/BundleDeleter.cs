/*
 * Deletes one downloaded bundle by name from the bundle download folder; when no file is there, it
 * logs a warning with the full path instead.
 */
using UnityEngine;
using System.IO;
using Branevia.Pepe.Common.AssetBundleSystem;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public class BundleDeleter : IBundleDeleter
    {
        public BundleDeleter()
        {
        }

        public void DeleteBundle(string bundleName)
        {
            var file = Path.Combine(AssetBundlePaths.AssetBundlesDownloadPath, bundleName);

            if (File.Exists(file))
            {
                File.Delete(file);
            }
            else
            {
                Debug.LogWarningFormat("{0} file not found for deletion.", file);
            }
        }
    }
}
