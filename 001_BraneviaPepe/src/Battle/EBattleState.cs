/*
 * Names the coarse states a battle passes through, from Idle to Ended.
 */
namespace Branevia.Pepe.Battle
{
	public enum EBattleState
	{
		Idle,
		InProgress,
		WaitingForInput,
		Ended
	}
}
