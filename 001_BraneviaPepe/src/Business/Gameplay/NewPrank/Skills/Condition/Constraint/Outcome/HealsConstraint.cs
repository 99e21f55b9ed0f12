/*
 * Outcome constraint that pairs the perpetrator of a heal outcome (X) with the healed target (Z).
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint.Outcome
{
    public class HealsConstraint : BaseOutcomeConstraint
    {
        /// <summary>
        /// When true, only heals whose originating effect is a HealEffect count.
        /// </summary>
        private readonly bool _onlyDirectHeals;

        public HealsConstraint(bool onlyDirectHeals)
        {
            _onlyDirectHeals = onlyDirectHeals;
        }

        protected override bool ValidateOutcome(IEffectOutcome outcome, out PrankCharacter xTarget,
            out PrankCharacter zTarget)
        {
            var healOutcome = outcome as HealOutcome;
            if (healOutcome != null)
            {
                // Heal outcomes produced by any other effect are skipped when the flag is set, and
                // accepted when it is not.
                if (!_onlyDirectHeals || healOutcome.OriginatingEffect is HealEffect)
                {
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
