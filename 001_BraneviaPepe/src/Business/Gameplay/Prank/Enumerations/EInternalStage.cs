/*
 * Internal prank stages with explicit numbers, from Start at 0 to PrankEpicFailResult at 3.
 */
namespace Branevia.Pepe.Business.Gameplay.Prank.Enumerations
{
	public enum EInternalStage
	{
        Start = 0,
        Prank = 1,
        PrankCriticalResult = 2,
        PrankEpicFailResult = 3
	}
}
