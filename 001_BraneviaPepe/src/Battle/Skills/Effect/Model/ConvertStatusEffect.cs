/*
 * Describes an instant effect that converts status effects whose types appear in a list, up to a
 * count.
 */
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class ConvertStatusEffect : BaseInstantEffect
    {
        public ConvertStatusEffect(
            EStatusEffectType[] convertibleEffects,
            int convertCount,
            float chance, ETargetType targetType, int feedbackStep) : base(chance, targetType, feedbackStep)
        {
            this.ConvertibleEffects = convertibleEffects;
            this.ConvertCount = convertCount;
        }

        public EStatusEffectType[] ConvertibleEffects { get; private set; }
        /// <summary>
        /// The upper limit on how many matching effects this effect converts.
        /// </summary>
        public int ConvertCount { get; private set; }
    }
}
