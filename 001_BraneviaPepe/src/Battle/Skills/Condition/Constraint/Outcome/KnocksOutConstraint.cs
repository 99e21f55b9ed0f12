/*
 * Matches knockout outcomes, putting the perpetrator on the X side and the knocked-out character
 * on the Z side.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    public class KnocksOutConstraint : BaseOutcomeConstraint
    {
        public KnocksOutConstraint()
        {
        }

        protected override bool ValidateOutcome(BaseEffectOutcome outcome,
            out PrankCharacter xTarget, out PrankCharacter zTarget)
        {
            if (outcome is KnockoutOutcome)
            {
                xTarget = outcome.Perpetrator;
                zTarget = outcome.Target;

                return true;
            }

            // Any other outcome type returns false with null out values, so Constrain skips it.
            xTarget = null;
            zTarget = null;

            return false;
        }
    }
}
