/*
 * Describes a timed effect that grants the skill with the given id. It carries no applied tags.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class GrantSkillEffect : BaseTimedEffect
    {
        private readonly string[] _appliedTags;

        public GrantSkillEffect(
            string skillId,
            EffectDuration duration, float chance, ETargetType targetType, int feedbackStep)
            : base(duration, chance, targetType, feedbackStep)
        {
            // Each instance allocates its own empty tag array.
            this._appliedTags = new string[0];
            this.SkillId = skillId;
        }

        public override string[] AppliedTags => this._appliedTags;

        public string SkillId { get; private set; }
    }
}
