/*
 * Describes a timed effect that grants the boss buff identified by a skill id. It carries no
 * applied tags.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class GrantBossBuffEffect : BaseTimedEffect
    {
        private readonly string[] _appliedTags;

        public GrantBossBuffEffect(
            string skillId,
            EffectDuration duration, float chance, ETargetType targetType, int feedbackStep)
            : base(duration, chance, targetType, feedbackStep)
        {
            // A new empty array is allocated per instance; no tags are ever added to it.
            this._appliedTags = new string[0];
            this.SkillId = skillId;
        }

        public override string[] AppliedTags => this._appliedTags;

        public string SkillId { get; private set; }
    }
}
