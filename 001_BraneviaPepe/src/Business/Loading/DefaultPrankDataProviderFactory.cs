/*
 * Implements ILoadingPrankDataProvider by passing through to the static PrankDataProviderFactory:
 * GetFactory returns its provider and IsInitialized reports its initialization state.
 */
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;

namespace Branevia.Pepe.Business.Loading
{
    public class DefaultPrankDataProviderFactory : ILoadingPrankDataProvider
    {
        #region Public methods

        /// <summary>
        /// Gets the factory.
        /// </summary>
        public IPrankDataProvider GetFactory()
        {
            return PrankDataProviderFactory.GetFactory();
        }

        public bool IsInitialized
        {
            get
            {
                return PrankDataProviderFactory.IsInitialized;

            }
        }
        #endregion
    }
}
