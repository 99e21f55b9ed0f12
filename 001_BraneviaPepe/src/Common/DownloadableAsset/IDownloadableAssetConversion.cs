namespace Branevia.Pepe.Common.DownloadableAsset
{
	/// <summary>
	/// Converts downloaded bytes into an asset.
	/// </summary>
	public interface IDownloadableAssetConversion
	{
        // Allows for an asset conversion to indicate that it requires a main thread execution
        bool RequiresMainThread { get; }
	}

	public interface IDownloadableAssetConversion<T> : IDownloadableAssetConversion
	{
		/// <summary>
		/// Unload releases an asset made by Convert.
		/// </summary>
		T Convert(byte[] data);
        void Unload(T asset);
	}
}
