/*
 * Abstract effect base that adds a duration and requires each subclass to supply the tags it
 * applies to a target.
 */
namespace Branevia.Pepe.Battle.Skills.Effect
{
    public abstract class BaseTimedEffect : BaseEffect
    {
        protected BaseTimedEffect(EffectDuration duration, float chance, ETargetType targetType, int feedbackStep)
            : base(chance, targetType, feedbackStep)
        {
            Duration = duration;
        }

        public EffectDuration Duration { get; private set; }

        public abstract string[] AppliedTags { get; }
    }
}
