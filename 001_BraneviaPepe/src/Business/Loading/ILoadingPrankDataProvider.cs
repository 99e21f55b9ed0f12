/*
 * Supplies an IPrankDataProvider and reports through IsInitialized whether it is ready.
 */
using Branevia.Pepe.Battle.DataImport;

namespace Branevia.Pepe.Business.Loading
{
    public interface ILoadingPrankDataProvider
    {
        IPrankDataProvider GetFactory();
        bool IsInitialized { get; }
    }
}
