/*
 * Matches heal outcomes, putting the healer on the X side and the healed character on the Z side.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Model;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    public class HealsConstraint : BaseOutcomeConstraint
    {
        private readonly bool _onlyDirectHeals;

        public HealsConstraint(bool onlyDirectHeals)
        {
            _onlyDirectHeals = onlyDirectHeals;
        }

        protected override bool ValidateOutcome(BaseEffectOutcome outcome,
            out PrankCharacter xTarget, out PrankCharacter zTarget)
        {
            if (outcome is HealOutcome healOutcome)
            {
                // With onlyDirectHeals set, a heal counts only when its originating effect is a
                // HealEffect. Heal outcomes produced by other effect types are rejected.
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
