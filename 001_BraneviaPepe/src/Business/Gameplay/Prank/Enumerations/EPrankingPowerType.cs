/*
 * Ways of computing power, with None at 0 and four named modes at 1 to 4.
 */
namespace Branevia.Pepe.Business.Gameplay.Prank.Enumerations
{
	public enum EPrankingPowerType
	{
        None,
        FiveStars,
        Binary,
        Cumulative,
        FixedPower
	}
}
