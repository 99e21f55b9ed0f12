namespace Branevia.Pepe.Common.AssetBundleSystem
{
    /// <summary>
    /// Container to use when bundle assets don't require to get referenced on bundle unload. Don't use it with prefabs
    /// or event references won't be cleared and will be using lot of memory.
    /// </summary>
    public class BundleAssetContainer : BundleAssetContainer<UnityEngine.Object>
    {
    }
}
