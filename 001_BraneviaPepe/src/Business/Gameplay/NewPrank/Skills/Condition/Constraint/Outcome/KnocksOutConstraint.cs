/*
 * Condition constraint that accepts an effect outcome only when it is a KnockoutOutcome, reporting
 * that outcome's perpetrator as the X target and its target as the Z target.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome.Decorator;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint.Outcome {
    public class KnocksOutConstraint : BaseOutcomeConstraint {

        public KnocksOutConstraint() { }

        protected override bool ValidateOutcome(IEffectOutcome outcome, out PrankCharacter xTarget, out PrankCharacter zTarget) {
            if(outcome is KnockoutOutcome) {
                xTarget = outcome.Perpetrator;
                zTarget = outcome.Target;
                return true;
            }

            // Any other outcome type fails and leaves both targets null.
            xTarget = null;
            zTarget = null;
            return false;
        }
    }
}
