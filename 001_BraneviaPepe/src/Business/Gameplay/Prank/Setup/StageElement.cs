/*
 * Two character roles, plus stage slots numbered 0 to 7: the two selected slots come first, then
 * three numbered slots per role, so Defender1 is 5.
 */
namespace Branevia.Pepe.Business.Gameplay.Prank.Setup
{
	public enum ECharacterRole
	{
		Attacker,
		Defender
	}
	
	public enum EStageElement
	{
		SelectedAttacker = 0,
		SelectedDefender,
		Attacker1,
		Attacker2,
        Attacker3,
		Defender1,
		Defender2,
        Defender3
	}
}
