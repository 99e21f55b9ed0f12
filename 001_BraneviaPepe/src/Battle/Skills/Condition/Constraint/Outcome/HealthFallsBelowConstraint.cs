/*
 * Marks characters whose health crossed down to or below the threshold, and unmarks them if their
 * health climbs back above it.
 */
namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    public class HealthFallsBelowConstraint : HealthPassesThresholdConstraint
    {
        public HealthFallsBelowConstraint(float healthThreshold) : base(healthThreshold)
        {
        }

        protected override bool HasPassedThreshold(float previousHealth, float currentHealth)
        {
            // With a threshold of 50, going from 60 to 50 counts. Going from 50 to 40 does not,
            // because health was already at the threshold.
            return previousHealth > _healthThreshold && currentHealth <= _healthThreshold;
        }

        protected override bool HasReturnedFromThreshold(float previousHealth, float currentHealth)
        {
            return previousHealth <= _healthThreshold && currentHealth > _healthThreshold;
        }
    }
}
