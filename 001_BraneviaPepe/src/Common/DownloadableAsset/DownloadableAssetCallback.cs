/*
 * A callback that receives a downloadable asset; T is contravariant.
 */
namespace Branevia.Pepe.Common.DownloadableAsset
{
    public delegate void DownloadableAssetCallback<in T>(IDownloadableAsset<T> downloadableAsset);
}
