/*
 * Abstract records of what an effect did to a target, keeping the source effect, perpetrator and
 * target. The generic subclass hides OriginatingEffect with a typed property, so readers get their
 * own effect type without casting. Both properties point to the same object.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect
{
    public abstract class BaseEffectOutcome
    {
        public abstract override string ToString();

        protected BaseEffectOutcome(BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        {
            OriginatingEffect = effect;
            Perpetrator = perpetrator;
            Target = target;
            // An outcome with no source effect defaults to feedback step 1; otherwise it copies
            // the effect's step.
            FeedbackStep = OriginatingEffect == null ? 1 : OriginatingEffect.FeedbackStep;
        }

        public BaseEffect OriginatingEffect { get; private set; }

        public PrankCharacter Perpetrator { get; private set; }

        public PrankCharacter Target { get; private set; }

        public int FeedbackStep { get; private set; }
    }

    public abstract class BaseEffectOutcome<TEffect> : BaseEffectOutcome where TEffect : BaseEffect
    {
        public abstract override string ToString();

        protected BaseEffectOutcome(TEffect effect, PrankCharacter perpetrator, PrankCharacter target)
            : base(effect, perpetrator, target)
        {
            OriginatingEffect = effect;
        }

        public new TEffect OriginatingEffect { get; private set; }
    }
}
