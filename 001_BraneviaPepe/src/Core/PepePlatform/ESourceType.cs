/*
 * Item source kinds 1 to 4; None, at zero, is the default.
 */
namespace Branevia.Pepe.Core.PepePlatform
{
	public enum ESourceType
	{
		None			= 0,
		Crate			= 1,
		CharacterMission= 2,
		Gacha			= 3,
		CrateStore		= 4
	}

}
