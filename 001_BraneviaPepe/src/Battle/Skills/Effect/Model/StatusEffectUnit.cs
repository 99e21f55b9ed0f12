/*
 * Describes a single timed status effect of one type. Its applied tags are looked up once from
 * that type when the object is built. Handlers read StatusEffectType to choose behavior, and they
 * read AppliedTags when adding or removing tags.
 */
using Branevia.Pepe.Battle.Skills.Effect.Handler;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class StatusEffectUnit : BaseTimedEffect
    {
        private readonly string[] _appliedTags;

        public StatusEffectUnit(EStatusEffectType statusEffectType, EffectDuration duration, float chance, ETargetType targetType, int feedbackStep)
            : base(duration, chance, targetType, feedbackStep)
        {
            // Tags are computed from the constructor argument before the property is set, so they
            // depend only on the type passed in.
            TagManager.GetStatusEffectTags(statusEffectType, out this._appliedTags);
            this.StatusEffectType = statusEffectType;
        }

        public override string[] AppliedTags => this._appliedTags;

        public EStatusEffectType StatusEffectType { get; private set; }
    }
}
