/*
 * Implements IAssetBundleLoadFacade by returning the static AssetBundleLoadFacade's asset loader
 * on every read, with no caching.
 */
using Branevia.Pepe.Common.AssetBundleSystem;

namespace Branevia.Pepe.Business.Loading
{
    public class DefaultAssetBundleLoadFacade : IAssetBundleLoadFacade
    {
        #region Public methods

        public IAssetLoader AssetLoader
        {
            get 
            {
                return AssetBundleLoadFacade.AssetLoader;
            }
        }
        #endregion
    }
}
