/*
 * Activation moments numbered 1 to 9, with declaration order matching value order; None is 0.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
	public enum EActivationMoment
	{
		None					  = 0,
		BattleStart				  = 1,
		TurnStart				  = 2,
		BeforeActiveSkillExecution= 3,
		ActiveSkillExecution	  = 4,
		Counter					  = 5,
		OnDamageActivation		  = 6,
		OnHealActivation		  = 7,
		AfterSkill				  = 8,
		TurnEnd					  = 9
	}
}
