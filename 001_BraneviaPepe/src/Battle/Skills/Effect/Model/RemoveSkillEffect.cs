/*
 * Describes an instant removal of the skill with the given id.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class RemoveSkillEffect : BaseInstantEffect
    {
        public RemoveSkillEffect(string skillId, float chance, ETargetType targetType, int feedbackStep)
            : base(chance, targetType, feedbackStep)
        {
            this.SkillId = skillId;
        }

        public string SkillId { get; private set; }
    }
}
