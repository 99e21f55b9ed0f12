/*
 * Matches damage outcomes, putting the damage dealer on the X side and the damaged character on
 * the Z side. The public constructor accepts every hit.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    public class DealsDamageConstraint : BaseOutcomeConstraint
    {
        /// <summary>
        /// When true, non-critical damage is rejected. It can be set only through the protected
        /// constructor, as DealsCriticalDamageConstraint does.
        /// </summary>
        protected readonly bool _onlyCritical;

        protected DealsDamageConstraint(bool onlyCritical)
        {
            _onlyCritical = onlyCritical;
        }

        public DealsDamageConstraint() : this(false)
        {
        }

        protected override bool ValidateOutcome(BaseEffectOutcome outcome,
            out PrankCharacter xTarget, out PrankCharacter zTarget)
        {
            if (outcome is DamageOutcome damageOutcome)
            {
                if (!_onlyCritical || damageOutcome.IsCriticalHit)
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
