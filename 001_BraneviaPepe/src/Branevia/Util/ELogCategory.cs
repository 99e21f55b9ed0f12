/*
 * Log categories with values 0 to 9, each used once, declared out of numeric order.
 */
namespace Branevia.Util
{
	public enum ELogCategory
	{
		Uncategorized	= 0,
		Gacha			= 4,
		CityBuilder		= 3,
		Mission			= 6,
		Inventory		= 5,
		Account			= 1,
		AssetBundle		= 2,
		Prank			= 7,
		Tutorial		= 8,
		WWW				= 9
	}
}
