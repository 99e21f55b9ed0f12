/*
 * Describes an instant effect that names a skill by its id, and passes the chance, target type and
 * feedback step to its base class.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
	public class UseSkillEffect : BaseInstantEffect
	{
		public string SkillId { get; private set; }

		public UseSkillEffect(string skillId, float chance, ETargetType targetType, int feedbackStep)
				: base(chance, targetType, feedbackStep)
		{
			SkillId = skillId;
		}
	}
}
