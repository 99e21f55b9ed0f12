/*
 * Condition constraint that accepts an effect outcome only when the outcome object is a
 * MissOutcome, like the ones effect handlers build around an inner outcome; its perpetrator
 * becomes the X target and its target the Z target.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome.Decorator;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint.Outcome {
    public class MissesConstraint : BaseOutcomeConstraint {

        public MissesConstraint() { }

        protected override bool ValidateOutcome(IEffectOutcome outcome, out PrankCharacter xTarget, out PrankCharacter zTarget) {
            if(outcome is MissOutcome) {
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
