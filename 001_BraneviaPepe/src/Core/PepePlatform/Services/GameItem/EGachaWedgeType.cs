/*
 * A gacha wheel wedge is either common or the jackpot.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
	public enum EGachaWedgeType
	{
		Common,
		Jackpot
	}
}
