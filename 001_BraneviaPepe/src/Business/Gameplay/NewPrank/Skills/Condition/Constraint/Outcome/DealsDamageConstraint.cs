/*
 * Outcome constraint that pairs the perpetrator of a damage outcome (X) with its target (Z),
 * optionally only for critical hits.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint.Outcome
{
    public class DealsDamageConstraint : BaseOutcomeConstraint
    {
        private readonly bool _onlyCritical;

        public DealsDamageConstraint(bool onlyCritical)
        {
            _onlyCritical = onlyCritical;
        }

        protected override bool ValidateOutcome(IEffectOutcome outcome, out PrankCharacter xTarget, out PrankCharacter zTarget)
        {
            var isCritical = false;
            // A critical outcome wraps another outcome; it is unwrapped once and flagged, so
            // critical damage still counts as damage.
            var cr = outcome as CriticalOutcome;
            if (cr != null)
            {
                outcome = cr.Outcome;
                isCritical = true;
            }

            if (outcome is DamageOutcome)
            {
                // With _onlyCritical false, every damage outcome passes; with it true, only damage
                // that came wrapped in a CriticalOutcome passes.
                if (!_onlyCritical || isCritical)
                {
                    // The characters are read from the unwrapped outcome.
                    xTarget = outcome.Perpetrator;
                    zTarget = outcome.Target;
                    return true;
                }
            }

            xTarget = null;
            zTarget = null;
            return false;
        }
    }
}
