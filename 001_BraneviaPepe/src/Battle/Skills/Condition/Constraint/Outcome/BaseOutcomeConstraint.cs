/*
 * Narrows both sets to the character pairs found in the current outcomes. A subclass turns each
 * matching outcome into an X-side and a Z-side character, and Constrain keeps the pairs whose
 * X-side character is already in X. All four sets are scratch state, reset at the start of each
 * call.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    public abstract class BaseOutcomeConstraint : IOutcomeConstraint
    {
        private readonly HashSet<PrankCharacter> _validX;
        private readonly HashSet<PrankCharacter> _validZ;

        // used for avoiding casts and reduntant cycles
        private readonly HashSet<PrankCharacter> _cachedX;
        private readonly HashSet<PrankCharacter> _cachedZ;

        protected BaseOutcomeConstraint()
        {
            _validX = new HashSet<PrankCharacter>();
            _validZ = new HashSet<PrankCharacter>();
            _cachedX = new HashSet<PrankCharacter>();
            _cachedZ = new HashSet<PrankCharacter>();
        }

        public void Constrain(IList<BaseEffectOutcome> outcomes,
            ref IEnumerable<PrankCharacter> xCharacters, ref IEnumerable<PrankCharacter> zCharacters)
        {
            _validX.Clear();
            _validZ.Clear();
            _cachedX.Clear();
            _cachedZ.Clear();

            _cachedX.UnionWith(xCharacters);
            _cachedZ.UnionWith(zCharacters);

            for (int i = 0; i < outcomes.Count; i++)
            {
                PrankCharacter xTarget, zTarget;

                // The Z-side character is recorded without checking Z. The intersection below
                // drops it if it is outside Z.
                if (ValidateOutcome(outcomes[i], out xTarget, out zTarget) && _cachedX.Contains(xTarget))
                {
                    _validX.Add(xTarget);
                    _validZ.Add(zTarget);
                }
            }

            // Example: outcomes A hits B and C hits D, with X = {A} and Z = {B, D}, leave X = {A}
            // and Z = {B}. With no matching outcome, both sets become empty.
            xCharacters = _cachedX.Intersect(_validX);
            zCharacters = _cachedZ.Intersect(_validZ);
        }

        protected abstract bool ValidateOutcome(BaseEffectOutcome outcome,
            out PrankCharacter xTarget, out PrankCharacter zTarget);
    }
}
