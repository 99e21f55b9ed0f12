/*
 * UI states with explicit values, where None is 0 and the default.
 */
namespace Branevia.Pepe.Core.PepePlatform.Facade
{
	public enum UiStateHelper {

		None                    = 0,
		CratePopup              = 1,
		EndMatch                = 2,
        CollectionResume        = 3,
		CrateShop				= 4
    }
}
