/*
 * An empty ViewModel subclass that adds nothing to its base.
 */
using Branevia.Pepe.Common.MVVM;


namespace Branevia.Pepe.Business.UI.Gacha.Rewards
{
	public class CityPrizeGenericItemAmountViewModel : ViewModel 
	{
		public CityPrizeGenericItemAmountViewModel()
		{
		}
	}
}
