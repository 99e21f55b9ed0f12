/*
 * Exposes the IAssetLoader that asset bundle loading goes through.
 */
using Branevia.Pepe.Common.AssetBundleSystem;

namespace Branevia.Pepe.Business.Loading
{
    public interface IAssetBundleLoadFacade
    {
        IAssetLoader AssetLoader { get; }
    }
}
