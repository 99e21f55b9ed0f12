/*
 * Checks whether a character carries a tag. HasTagParameter requires the tag and
 * DoesNotHaveTagParameter requires its absence.
 */
using System;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter.Model
{
    public class HasTagParameter : TagParameter
    {
        public HasTagParameter(string tag) : base(tag, true)
        {

        }
    }

    public class DoesNotHaveTagParameter : TagParameter
    {
        public DoesNotHaveTagParameter(string tag) : base(tag, false)
        {

        }
    }

    public class TagParameter : ILogicalParameter
    {
        public readonly string Tag;
        public readonly bool ShouldHaveTag;

        public TagParameter(string tag, bool shouldHaveTag)
        {
            // Null becomes empty and padding is trimmed, so "  Wet " is matched as "Wet".
            Tag = tag != null ? tag.Trim() : string.Empty;
            ShouldHaveTag = shouldHaveTag;
        }

        public virtual bool Evaluate(PrankCharacter targetCharacter)
        {
            // An empty tag, or "None" in any letter case, means no condition: the check passes for
            // both the having and the not-having form.
            if (string.IsNullOrEmpty(Tag) || Tag.Equals("None", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return ShouldHaveTag ? targetCharacter.Tags.HasTag(Tag) : !targetCharacter.Tags.HasTag(Tag);
        }
    }
}
