/*
 * Marks a stat change as a Buff or a Debuff; None is the default.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
	public enum EStatBuffType
	{
		None    = 0,
		Buff    = 1,
		Debuff  = 2
	}
}
