/*
 * Matches counter outcomes, putting the countering perpetrator on the X side and the character it
 * hit on the Z side.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    public class CounterattacksConstraint : BaseOutcomeConstraint
    {
        public CounterattacksConstraint()
        {
        }

        protected override bool ValidateOutcome(BaseEffectOutcome outcome,
            out PrankCharacter xTarget, out PrankCharacter zTarget)
        {
            if (outcome is CounterOutcome)
            {
                xTarget = outcome.Perpetrator;
                zTarget = outcome.Target;

                return true;
            }

            // Any other outcome type returns false with null out values, and Constrain skips it.
            xTarget = null;
            zTarget = null;

            return false;
        }
    }
}
