/*
 * Describes a timed effect that grants resistance to listed status effect types and prank effects,
 * with a power value. It adds no tags to the target.
 */
using System;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class GrantResistanceEffect : BaseTimedEffect
    {
        /// <summary>
        /// The static empty array is shared by every instance, so AppliedTags returns the same
        /// object for all of them.
        /// </summary>
        private static readonly string[] _appliedTags = Array.Empty<string>();

        public GrantResistanceEffect(EStatusEffectType[] statusEffectResistances, EPrankEffectResist[] prankEffectResistances, EffectDuration duration, float power, float chance, ETargetType targetType, int feedbackStep)
            : base(duration, chance, targetType, feedbackStep)
        {
            this.StatusEffectResistances = statusEffectResistances;
            this.PrankEffectResistances = prankEffectResistances;
            this.Power = power;
        }

        public override string[] AppliedTags => _appliedTags;
        public EStatusEffectType[] StatusEffectResistances { get; private set; }
        public EPrankEffectResist[] PrankEffectResistances { get; private set; }
        /// <summary>
        /// Stored alongside both resistance lists; this class applies no rule to it.
        /// </summary>
        public float Power { get; private set; }

    }
}
