/*
 * Status effects in numeric blocks: 1 to 3, then 50, then 100 to 111, then 200. In the 100 block
 * each Up value is even and its Down partner is one higher, for example AttackUp 100 and
 * AttackDown 101.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
	public enum EStatusEffectType
	{
		None			= 0,
		Stun			= 1,
		Taunt			= 2,
		Hidden			= 3,

		SureCritical	= 50,

		AttackUp		= 100,
		AttackDown		= 101,
		DefenseUp		= 102,
		DefenseDown		= 103,
		SpeedUp			= 104,
		SpeedDown		= 105,
		CriticalChanceUp   = 106,
		CriticalChanceDown = 107,
		DodgeChanceUp      = 108,
		DodgeChanceDown    = 109,
		CounterChanceUp	   = 110,
		CounterChanceDown  = 111,

		DamageOverTime	= 200
	}
}
