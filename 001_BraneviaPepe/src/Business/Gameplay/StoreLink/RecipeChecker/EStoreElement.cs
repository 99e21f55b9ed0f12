/*
 * Store currencies and tickets numbered 0 to 3; Gold, at 0, is the default.
 */
namespace Branevia.Pepe.Business.Gameplay.StoreLink.RecipeChecker
{
	public enum EStoreElement
	{
		Gold = 0,
		Gem = 1,
		NormalTicket = 2,
		GoldenTicket = 3
	}
}
