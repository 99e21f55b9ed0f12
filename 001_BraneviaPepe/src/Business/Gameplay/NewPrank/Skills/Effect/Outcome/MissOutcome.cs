/*
 * Wraps the outcome that would have happened if the effect had hit; UseSkillEffectHandler.Miss
 * builds one around a UseSkillOutcome. The wrapper takes its effect, characters and feedback step
 * from the inner outcome.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class MissOutcome : BaseEffectOutcome
    {
        public MissOutcome(IEffectOutcome missedOutcome) : base(missedOutcome.OriginatingEffect, missedOutcome.Perpetrator, missedOutcome.Target)
        {
            MissedOutcome = missedOutcome;
        }

        public IEffectOutcome MissedOutcome { get; private set; }

        public override string ToString()
        {
            return string.Format("Miss: {0}", MissedOutcome);
        }
    }
}
