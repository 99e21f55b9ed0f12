/*
 * Outcome constraint that accepts only miss outcomes. On a match it reports the outcome's
 * perpetrator as the x target and its target as the z target; otherwise both are null and
 * validation fails.
 */
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    public class MissesConstraint : BaseOutcomeConstraint
    {
        public MissesConstraint()
        {
        }

        protected override bool ValidateOutcome(BaseEffectOutcome outcome, out Model.PrankCharacter xTarget, out Model.PrankCharacter zTarget)
        {
            if (outcome is MissOutcome)
            {
                xTarget = outcome.Perpetrator;
                zTarget = outcome.Target;
                return true;
            }
            
            xTarget = null;
            zTarget = null;

            return false;
        }
    }
}
