/*
 * Describes a timed effect that grants the special buff identified by a skill id. It carries no
 * applied tags.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class GrantSpecialBuffEffect : BaseTimedEffect
    {
        private readonly string[] _appliedTags;

        public GrantSpecialBuffEffect(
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
