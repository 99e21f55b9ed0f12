/*
 * Flow event describing one skill use: the skill, the character using it and its effect outcomes.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{
	public class CharacterSkillPrankFlowEvent : BasePrankFlowEvent
	{
		public ISkill UsedSkill;
		public PrankCharacter Source;
		public IEffectOutcome[] EffectOutcomes;
	}
}
