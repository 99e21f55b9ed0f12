/*
 * Describes an instant removal of the special buff identified by a skill id.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class RemoveSpecialBuffEffect : BaseInstantEffect
    {
        public RemoveSpecialBuffEffect(string skillId, float chance, ETargetType targetType, int feedbackStep)
            : base(chance, targetType, feedbackStep)
        {
            this.SkillId = skillId;
        }

        public string SkillId { get; private set; }
    }
}
