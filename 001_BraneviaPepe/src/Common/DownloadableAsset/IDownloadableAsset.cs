/*
 * An asset that can be unloaded, with a typed form that exposes the asset as T.
 */
namespace Branevia.Pepe.Common.DownloadableAsset
{
	public interface IDownloadableAsset
	{
        void Unload();
	}

	public interface IDownloadableAsset<out T> : IDownloadableAsset
	{
		T Asset { get; }
	}
}
