/*
 * Describes a timed effect that grants the given tags, together with a count value.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class GrantTagEffect : BaseTimedEffect
    {
        private readonly string[] _appliedTags;

        public GrantTagEffect(
            string[] tags,
            int count,
            EffectDuration duration,
            float chance, ETargetType targetType, int feedbackStep)
        : base(duration, chance, targetType, feedbackStep)
        {
            // Stores the caller's array reference, so later changes to that array show up in
            // AppliedTags.
            this._appliedTags = tags;
            this.Count = count;
        }

        public override string[] AppliedTags => this._appliedTags;
        public int Count { get; private set; }
    }
}
