/*
 * Filters characters by how their count of one tag changed between their previous data and their
 * current tags. Only the sign of the configured change matters: positive wants an increase,
 * negative a decrease, zero no change.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Condition.Constraint.Outcome {
    public abstract class TagCountChangeConstraint : ICharacterConstraint {
        private readonly string _tag;
        private readonly int _countChange;

        protected TagCountChangeConstraint(string tag, int countChange) {
            _tag = tag;
            _countChange = countChange;
        }

        public IEnumerable<PrankCharacter> Constrain(PrankCharacter self, PrankModel model,
            IEnumerable<PrankCharacter> characters) {

            return characters.Where(CheckTagChange);
        }

        private bool CheckTagChange(PrankCharacter character) {
            // A character with no previous data can't show a change, so it never passes, not even
            // for a zero change.
            if(character.PreviousData == null) {
                return false;
            }

            var previousTagCount = character.PreviousData.Tags.GetTagCount(_tag);
            var currentTagCount = character.Tags.GetTagCount(_tag);

            // Example: a previous count of 2 and a current count of 3 give 1, which passes a +1
            // check and fails a -1 check.
            var tagCountChange = currentTagCount - previousTagCount;
            return (_countChange == 0 && tagCountChange == 0) || (_countChange > 0 && tagCountChange > 0) ||
                (_countChange < 0 && tagCountChange < 0);
        }
    }
}
