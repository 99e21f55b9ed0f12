/*
 * Describes a timed effect that applies status effects taken from a list of types, with an integer
 * amount range and a randomize flag. It only stores these values. Its applied tags are always
 * empty, so this effect adds no tags of its own.
 */
using System;
using Branevia.Pepe.Battle.Skills.Effect.Handler;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class ApplyStatusEffect : BaseTimedEffect
    {
        /// <summary>
        /// Array.Empty returns a shared zero-length array, so no allocation is made per instance.
        /// </summary>
        private readonly string[] _appliedTags = Array.Empty<string>();

        public ApplyStatusEffect(EStatusEffectType[] statusEffectTypes,
            Interval<int> amount,
            bool randomize,
            EffectDuration duration, float chance, ETargetType targetType, int feedbackStep)
            : base(duration, chance, targetType, feedbackStep)
        {
            this.Amount = amount;
            this.StatusEffectTypes = statusEffectTypes;
            this.Randomize = randomize;
        }

        public override string[] AppliedTags => this._appliedTags;

        public EStatusEffectType[] StatusEffectTypes { get; private set; }
        public Interval<int> Amount { get; private set; }
        public bool Randomize { get; private set; }
    }
}
