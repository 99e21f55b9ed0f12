/*
 * The two setup kinds: Prank at 0 and Comeback at 1.
 */
namespace Branevia.Pepe.Business.Gameplay.Prank.Enumerations
{
	public enum EPrankSetupType
	{
		Prank,
		Comeback
	}
}
