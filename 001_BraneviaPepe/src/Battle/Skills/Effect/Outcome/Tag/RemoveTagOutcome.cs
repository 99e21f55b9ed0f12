/*
 * Records that tags were taken off a target, as an outcome of an effect credited to a perpetrator,
 * and formats that record as one log line that lists each lost tag.
 */
using System;
using System.Text;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag
{
    public class RemoveTagOutcome : BaseEffectOutcome<BaseEffect>, IRemoveTagOutcome, ILoseTagOutcome
    {
        public RemoveTagOutcome(String[] tags, BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        : base(effect, perpetrator, target)
        {
            LostTags = tags;
        }

        public RemoveTagOutcome(BaseTimedEffect effect, PrankCharacter perpetrator, PrankCharacter target)
        : base(effect, perpetrator, target)
        {
            // For a timed effect, the lost tags are taken from its AppliedTags.
            LostTags = effect.AppliedTags;
        }

        public String[] LostTags { get; private set; }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Removed tags: [{0}] -> [{1}]", Perpetrator.UniqueId, Target.UniqueId);

            // Example: tags ["a","b"] give "Removed tags: [p] -> [t] #a #b"; an empty array leaves
            // only the header.
            for (Int32 i = 0; i < LostTags.Length; i++)
            {
                sb.Append(" #").Append(LostTags[i]);
            }

            return sb.ToString();
        }
    }
}
