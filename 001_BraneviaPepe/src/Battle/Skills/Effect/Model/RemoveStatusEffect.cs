/*
 * Describes an instant effect that removes active status effects whose types appear in a list, up
 * to a count.
 */
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class RemoveStatusEffect : BaseInstantEffect
    {
        public RemoveStatusEffect(
            EStatusEffectType[] removableEffects,
            int removeCount,
            float chance, ETargetType targetType, int feedbackStep)
            : base(chance, targetType, feedbackStep)
        {
            this.RemovableEffects = removableEffects;
            this.RemoveCount = removeCount;
        }

        public EStatusEffectType[] RemovableEffects { get; private set; }
        /// <summary>
        /// The upper limit on how many matching effects this effect removes.
        /// </summary>
        public int RemoveCount { get; private set; }
    }
}
