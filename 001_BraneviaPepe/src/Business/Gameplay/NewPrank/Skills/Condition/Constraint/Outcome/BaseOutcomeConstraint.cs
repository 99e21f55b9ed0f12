/*
 * Base for outcome constraints that narrow the X and Z character sets to pairs taken from a list
 * of effect outcomes. Each subclass decides, per outcome, whether it counts and which characters
 * are its X and its Z. Constrain keeps a pair only if its X is already in the X set, then
 * intersects each set with the collected characters. The four hash sets are reused across calls.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint.Outcome
{
    public abstract class BaseOutcomeConstraint : IOutcomeConstraint
    {
        private readonly HashSet<PrankCharacter> _validX;
        private readonly HashSet<PrankCharacter> _validZ;
        private readonly HashSet<PrankCharacter> _cachedX;
        private readonly HashSet<PrankCharacter> _cachedZ;

        protected BaseOutcomeConstraint()
        {
            _validX = new HashSet<PrankCharacter>();
            _validZ = new HashSet<PrankCharacter>();
            _cachedX = new HashSet<PrankCharacter>();
            _cachedZ = new HashSet<PrankCharacter>();
        }

        public void Constrain(IList<IEffectOutcome> outcomes,
            ref IEnumerable<PrankCharacter> xCharacters, ref IEnumerable<PrankCharacter> zCharacters)
        {
            _validX.Clear();
            _validZ.Clear();
            _cachedX.Clear();
            _cachedZ.Clear();
            // Takes snapshots of the incoming sequences, because the ref parameters are replaced
            // below.
            _cachedX.UnionWith(xCharacters);
            _cachedZ.UnionWith(zCharacters);
            for (int i = 0; i < outcomes.Count; ++i)
            {
                PrankCharacter xTarget, zTarget;
                // Z is not checked here; the final intersection drops any Z character that was not
                // in the incoming Z set.
                if (ValidateOutcome(outcomes[i], out xTarget, out zTarget) && _cachedX.Contains(xTarget))
                {
                    _validX.Add(xTarget);
                    _validZ.Add(zTarget);
                }
            }

            // For example, X {A, B} with damage outcomes A to C and D to E gives X {A} and Z {C},
            // provided C was in Z. Intersect is deferred over the reused sets.
            xCharacters = _cachedX.Intersect(_validX);
            zCharacters = _cachedZ.Intersect(_validZ);
        }

        protected abstract bool ValidateOutcome(IEffectOutcome outcome, out PrankCharacter xTarget,
            out PrankCharacter zTarget);
    }
}
