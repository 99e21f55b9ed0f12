/*
 * Describes an instant reduction of the cooldown of the skill with the given id by an integer
 * amount.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class DecreaseCooldownEffect : BaseInstantEffect
    {
        public DecreaseCooldownEffect(
            string skillId,
            int reduction,
            float chance, ETargetType targetType, int feedbackStep)
            : base(chance, targetType, feedbackStep)
        {
            this.SkillId = skillId;
            this.Reduction = reduction;
        }

        public string SkillId { get; private set; }
        public int Reduction { get; private set; }
    }
}
