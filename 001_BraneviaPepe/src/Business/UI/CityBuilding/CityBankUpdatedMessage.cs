/*
 * Message object that carries BankDataInfo for the city bank to its listeners.
 */
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
	public class CityBankUpdatedMessage
	{
		public BankDataInfo BankData;
	}
}
