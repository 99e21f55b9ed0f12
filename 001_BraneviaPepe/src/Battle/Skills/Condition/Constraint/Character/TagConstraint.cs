/*
 * Filters characters by having or lacking a tag. One special tag name is resolved against the
 * perpetrator's nemesis tags instead. Subclasses supply only the two constructor values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Character
{
    public abstract class TagConstraint : ICharacterConstraint
    {
        private readonly bool _hasTag;
        private readonly string _tag;

        protected TagConstraint(bool hasTag, string tag)
        {
            _hasTag = hasTag;

            // Null, blank, and "none" in any case all become empty. An empty tag keeps every
            // character, whatever hasTag is.
            tag = tag == null ? string.Empty : tag.Trim();

            if (string.Equals(tag, "none", StringComparison.OrdinalIgnoreCase))
            {
                tag = string.Empty;
            }

            _tag = tag;
        }

        public IEnumerable<PrankCharacter> Constrain(PrankCharacter self, PrankModel model,
            IEnumerable<PrankCharacter> characters)
        {
            return characters.Where(character => Evaluate(self, character));
        }

        private bool Evaluate(PrankCharacter self, PrankCharacter target)
        {
            if (string.IsNullOrEmpty(_tag))
            {
                return true;
            }

            // Matched case-insensitively. Passes when the target has any of the perpetrator's
            // NemesisTags, or, with hasTag false, none of them.
            if (string.Equals(_tag, "tag_nemesis", StringComparison.OrdinalIgnoreCase))
            {
                return _hasTag
                    ? target.Tags.HasAnyTag(self.NemesisTags)
                    : !target.Tags.HasAnyTag(self.NemesisTags);
            }

            // For any other tag, hasTag false inverts the plain tag test.
            return _hasTag
                ? target.Tags.HasTag(_tag)
                : !target.Tags.HasTag(_tag);
        }
    }
}
