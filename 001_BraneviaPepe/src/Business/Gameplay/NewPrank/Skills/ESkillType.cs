/*
 * Skill kinds OnTap and Passive; None, at zero, is the default.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
	public enum ESkillType
	{
		None		= 0,
		OnTap		= 1,
		Passive		= 2
	}
}
