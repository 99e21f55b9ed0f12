/*
 * Outcome constraint for dodges that puts the outcome's target in X and its perpetrator in Z, the
 * reverse of the damage and heal constraints.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint.Outcome
{
    public class DodgesConstraint : BaseOutcomeConstraint
    {
        protected override bool ValidateOutcome(IEffectOutcome outcome, out PrankCharacter xTarget, out PrankCharacter zTarget)
        {
            if (outcome is DodgeOutcome)
            {
                // Because the roles are reversed, the base class requires the dodge's target, not
                // its perpetrator, to be in the X set.
                xTarget = outcome.Target;
                zTarget = outcome.Perpetrator;
                return true;
            }
            xTarget = null;
            zTarget = null;
            return false;
        }
    }
}
