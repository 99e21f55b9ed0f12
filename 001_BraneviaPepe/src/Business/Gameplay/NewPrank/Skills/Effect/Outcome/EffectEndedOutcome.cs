/*
 * Wraps the outcome of an effect that has ended, such as the one the tag applicators rebuild in
 * Remove. It takes its effect, perpetrator, target and feedback step from that outcome.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class EffectEndedOutcome : BaseEffectOutcome
    {
        public EffectEndedOutcome(IEffectOutcome endedEffect) : base(endedEffect.OriginatingEffect, endedEffect.Perpetrator, endedEffect.Target)
        {
            EndedEffect = endedEffect;
        }

        public IEffectOutcome EndedEffect { get; private set; }

        public override string ToString()
        {
            return string.Format("Ended: {0}", EndedEffect);
        }
    }
}
