/*
 * Carries the result of a skill condition check: whether it passed, a repeat count, a flag for
 * overwriting conditional targets, and two target lists. The constructor copies both target
 * sequences into new lists and treats null as empty. Because of the copy, later changes to the
 * caller's collections, or returning a pooled list, do not reach this object.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Condition
{
    public class ConditionEvaluation
    {
        public ConditionEvaluation(bool hasPassed, int repeatCount = 0, bool overwritesConditionalTargets = false,
            IEnumerable<PrankCharacter> xTargets = null, IEnumerable<PrankCharacter> zTargets = null)
        {
            HasPassed = hasPassed;
            RepeatCount = repeatCount;
            OverwritesConditionalTargets = overwritesConditionalTargets;

            XTargets = new List<PrankCharacter>(xTargets ?? Enumerable.Empty<PrankCharacter>());
            ZTargets = new List<PrankCharacter>(zTargets ?? Enumerable.Empty<PrankCharacter>());
        }

        public bool HasPassed { get; private set; }
        public int RepeatCount { get; private set; }
        public bool OverwritesConditionalTargets { get; private set; }

        public IEnumerable<PrankCharacter> XTargets { get; private set; }
        public IEnumerable<PrankCharacter> ZTargets { get; private set; }
        
        /// <summary>
        /// Builds a new failed result on each read, with zero repeats, no overwrite and empty
        /// target lists.
        /// </summary>
        public static ConditionEvaluation Failed
        {
            get
            {
                return new ConditionEvaluation(false);
            }
        }
    }
}
