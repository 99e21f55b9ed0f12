/*
 * Provides a shared converter that turns downloaded image bytes into a Texture2D and destroys the
 * texture when it is unloaded.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.DownloadableAsset
{
    public static class DownloadableAssetConversion
    {
        public static readonly IDownloadableAssetConversion<Texture2D> ToTexture2D = new Texture2DConversion();

        private class Texture2DConversion : IDownloadableAssetConversion<Texture2D>
        {
            /// <summary>
            /// Creating a Texture2D is a Unity API call that must run on the main thread.
            /// </summary>
            public bool RequiresMainThread => true;

            public Texture2D Convert(byte[] data)
            {
                // LoadImage resizes the texture to the decoded image, so the initial 2x2 size does
                // not last.
                var texture2D = new Texture2D(2, 2);
                ImageConversion.LoadImage(texture2D, data);
                return texture2D;
            }

            public void Unload(Texture2D asset)
            {
                if (asset == null)
                    return;
                Object.Destroy(asset);
            }
        }
    }
}
