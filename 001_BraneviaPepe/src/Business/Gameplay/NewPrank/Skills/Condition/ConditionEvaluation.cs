/*
 * Holds the result of checking a skill condition: whether it passed, plus two lists of characters,
 * the X targets and the Z targets. The constructor copies both sequences into new lists, so later
 * changes to the caller's sequences don't alter a stored evaluation.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition {
    public class ConditionEvaluation {
        public ConditionEvaluation(bool hasPassed, IEnumerable<PrankCharacter> xTargets, IEnumerable<PrankCharacter> zTargets) {
            HasPassed = hasPassed;
            XTargets = new List<PrankCharacter>(xTargets);
            ZTargets = new List<PrankCharacter>(zTargets);
        }

        public bool HasPassed { get; private set; }

        public IEnumerable<PrankCharacter> XTargets { get; private set; }

        public IEnumerable<PrankCharacter> ZTargets { get; private set; }

        /// <summary>
        /// Builds a new instance on each access, with HasPassed false and no targets.
        /// </summary>
        public static ConditionEvaluation Failed => new ConditionEvaluation(false, Enumerable.Empty<PrankCharacter>(), Enumerable.Empty<PrankCharacter>());

        public static ConditionEvaluation Union(ConditionEvaluation a, ConditionEvaluation b) {
            var hasPassed = a.HasPassed || b.HasPassed;
            // Enumerable.Union drops duplicates by default equality, so a character found by both
            // evaluations appears once.
            var xTargets = a.XTargets.Union(b.XTargets);
            var zTargets = a.ZTargets.Union(b.ZTargets);
            return new ConditionEvaluation(hasPassed, xTargets, zTargets);
        }
    }
}
