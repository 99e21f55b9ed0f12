/*
 * Describes a timed change of one character stat by an amount, using a given change method. Its
 * applied tags are worked out once, in the constructor, from the stat and the amount.
 */
using Branevia.Pepe.Battle.Skills.Effect.Handler;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class ChangeStatEffect : BaseTimedEffect
    {
        private readonly string[] _appliedTags;

        public ChangeStatEffect(float amount,
            EChangeStatMethod changeStatMethod,
            ECharacterStat characterStat,
            EffectDuration duration, float chance, ETargetType targetType, int feedbackStep)
            : base(duration, chance, targetType, feedbackStep)
        {
            // The tags depend only on the constructor arguments, so they are fixed for the
            // object's lifetime even though Amount and Stat have private setters.
            TagManager.GetBuffTags(characterStat, amount, out this._appliedTags);
            this.Amount = amount;
            this.Method = changeStatMethod;
            this.Stat = characterStat;
        }

        public override string[] AppliedTags => this._appliedTags;

        public float Amount { get; private set; }
        public EChangeStatMethod Method { get; private set; }
        public ECharacterStat Stat { get; private set; }
    }
}
