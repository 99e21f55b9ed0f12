/*
 * Character stats numbered 1 to 10; None, at 0, is the default value.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
	public enum ECharacterStat
	{
		None			= 0,
		Attack			= 1,
		Defense			= 2,
		MaxHealth		= 3,
		CurrentHealth	= 4,
		Critical		= 5,
		ActionTimer		= 6,
		ActionTimerSpeed= 7,
		DodgeChance		= 8,
		Lifesteal		= 9,
		CounterChance   = 10
	}
}
