/*
 * Client storage bundling account and game config providers, itself an IDataProvider.
 */
using Branevia.Pepe.Core.Storage.DataProvider;

namespace Branevia.Pepe.Core.Storage
{
	public interface IClientDataStorage : IDataProvider
	{
		IAccountDataProvider AccountDataProvider { get; }
		IGameConfigDataProvider GameConfigDataProvider { get; }
	}
}
