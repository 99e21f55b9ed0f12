/*
 * Owns one account data provider and one game config provider, both created in the constructor.
 * DeleteAll and Save each forward to both providers, account provider first.
 */
using Branevia.Pepe.Core.Storage.DataProvider;

namespace Branevia.Pepe.Core.Storage
{
	public class ClientDataStorage : IClientDataStorage
	{
		public ClientDataStorage()
		{
			AccountDataProvider = new AccountDataProvider();			
            GameConfigDataProvider = new GameConfigDataProvider();
		}

		public IAccountDataProvider AccountDataProvider { get; private set; }
        public IGameConfigDataProvider GameConfigDataProvider { get; private set; }

		public void DeleteAll()
		{
			AccountDataProvider.DeleteAll();
            GameConfigDataProvider.DeleteAll();
		}

		public void Save()
		{
			AccountDataProvider.Save();
            GameConfigDataProvider.Save();
		}
	}
}
