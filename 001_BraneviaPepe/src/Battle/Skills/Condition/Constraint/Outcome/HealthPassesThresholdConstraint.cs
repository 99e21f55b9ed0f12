/*
 * Narrows X to the characters whose health crossed a threshold in the current outcomes, judged by
 * a subclass's pair of tests. Z is left unchanged. Characters are collected without checking X,
 * and the final intersection removes those not in X.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Outcome;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    public abstract class HealthPassesThresholdConstraint : IOutcomeConstraint
    {
        protected readonly float _healthThreshold;

        /// <summary>
        /// Scratch set filled during one Constrain call and emptied at its end.
        /// </summary>
        private readonly HashSet<PrankCharacter> _xCharacterSet;

        protected HealthPassesThresholdConstraint(float healthThreshold)
        {
            _healthThreshold = healthThreshold;

            _xCharacterSet = new HashSet<PrankCharacter>();
        }

        public void Constrain(IList<BaseEffectOutcome> outcomes,
            ref IEnumerable<PrankCharacter> xCharacters, ref IEnumerable<PrankCharacter> zCharacters)
        {
            // Outcomes are scanned in list order, so a later return undoes an earlier crossing. A
            // character who falls past the threshold and is healed back within the same batch is
            // left out. Outcomes that are not IHealthChangeOutcome are skipped.
            for (int i = 0; i < outcomes.Count; i++)
            {
                if (!(outcomes[i] is IHealthChangeOutcome healthOutcome))
                {
                    continue;
                }

                if (HasPassedThreshold(healthOutcome.PreviousHealthPercent, healthOutcome.CurrentHealthPercent))
                {
                    _xCharacterSet.Add(healthOutcome.Target);
                }

                if (HasReturnedFromThreshold(healthOutcome.PreviousHealthPercent, healthOutcome.CurrentHealthPercent))
                {
                    _xCharacterSet.Remove(healthOutcome.Target);
                }
            }

            // ToArray snapshots the set because Intersect is deferred and the set is cleared on
            // the next line.
            xCharacters = xCharacters.Intersect(_xCharacterSet.ToArray());

            _xCharacterSet.Clear();
        }

        protected abstract bool HasPassedThreshold(float previousHealth, float currentHealth);
        protected abstract bool HasReturnedFromThreshold(float previousHealth, float currentHealth);
    }
}
