/*
 * A damage filter fixed to critical hits through the protected base constructor.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    public class DealsCriticalDamageConstraint : DealsDamageConstraint
    {
        public DealsCriticalDamageConstraint() : base(true)
        {
        }
    }
}
