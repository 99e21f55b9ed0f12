namespace Branevia.Pepe.Core.Storage.DataProvider
{
    /// <summary>
    /// Interface for DataProviders
    /// </summary>
    public interface IDataProvider
    {
        /// <summary>
        /// Client storage and the account and game config providers all inherit both calls.
        /// </summary>
        void Save();
        void DeleteAll();
    }
}
