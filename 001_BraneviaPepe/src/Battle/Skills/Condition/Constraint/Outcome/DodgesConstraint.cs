/*
 * Matches dodge outcomes with the roles reversed from the other outcome filters. The dodging
 * character, which is the outcome's Target, goes on the X side and the attacker on the Z side.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    public class DodgesConstraint : BaseOutcomeConstraint
    {
        public DodgesConstraint()
        {
        }

        protected override bool ValidateOutcome(BaseEffectOutcome outcome,
            out PrankCharacter xTarget, out PrankCharacter zTarget)
        {
            if (outcome is DodgeOutcome)
            {
                xTarget = outcome.Target;
                zTarget = outcome.Perpetrator;

                return true;
            }

            // Non-dodge outcomes return false with null out values.
            xTarget = null;
            zTarget = null;

            return false;
        }
    }
}
