/*
 * Value carrying a status effect type, a stat buff type, an outcome modifier and a change count;
 * the constructor sets them once, and the private setters keep outside code from changing them
 * later.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback
{
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;

    public struct ApplyStatusEffectFeedbackPayload
    {
        /// <summary>
        /// Chaining to this() zeroes the struct first, which C# requires before a struct
        /// constructor can assign its auto-properties.
        /// </summary>
        public ApplyStatusEffectFeedbackPayload(EStatusEffectType statusEffectType, EStatBuffType buffType, EOutcomeModifier outcomeModifier, int changeCount)
            : this()
        {
            StatusEffectType = statusEffectType;
            BuffType = buffType;
            OutcomeModifier = outcomeModifier;
            ChangeCount = changeCount;
        }

        public EStatusEffectType StatusEffectType { get; private set; }

        public EStatBuffType BuffType { get; private set; }

        public EOutcomeModifier OutcomeModifier { get; private set; }

        public int ChangeCount { get; private set; }
    }
}
