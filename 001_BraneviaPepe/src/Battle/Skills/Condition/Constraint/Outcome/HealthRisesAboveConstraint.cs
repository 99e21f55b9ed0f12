/*
 * Upward mirror of HealthFallsBelowConstraint: marks characters whose health rose to or past the
 * threshold.
 */
namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    public class HealthRisesAboveConstraint : HealthPassesThresholdConstraint
    {
        public HealthRisesAboveConstraint(float healthThreshold) : base(healthThreshold)
        {
        }

        protected override bool HasPassedThreshold(float previousHealth, float currentHealth)
        {
            // With a threshold of 50, going from 40 to 50 counts. Going from 50 to 60 does not,
            // because health was already at the threshold.
            return previousHealth < _healthThreshold && currentHealth >= _healthThreshold;
        }

        protected override bool HasReturnedFromThreshold(float previousHealth, float currentHealth)
        {
            return previousHealth >= _healthThreshold && currentHealth < _healthThreshold;
        }
    }
}
