/*
 * Serializable immutable value that carries one base asset URL string.
 */
using System;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    [Serializable]
    public struct AssetDescriptor
    {
        public AssetDescriptor(string baseAssetUrl)
        {
            BaseAssetUrl = baseAssetUrl;
        }
        public readonly string BaseAssetUrl;
    }
}
