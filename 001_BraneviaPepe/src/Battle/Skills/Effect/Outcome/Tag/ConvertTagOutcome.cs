/*
 * Records one timed effect being replaced by another as a change of tags: the removed effect's
 * tags are lost and the added effect's tags are received. It implements the convert, remove,
 * receive and lose tag interfaces, so listeners for any of those receive it; the removed effect
 * counts as the originating one.
 */
using System.Text;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag
{
	public class ConvertTagOutcome : BaseEffectOutcome<BaseTimedEffect>, IConvertTagOutcome, IRemoveTagOutcome, IReceiveTagOutcome, ILoseTagOutcome
	{
		public string[] LostTags { get; private set; }
		public string[] ReceivedTags { get; private set; }

		public ConvertTagOutcome(BaseTimedEffect effectRemoved, BaseTimedEffect effectAdded, PrankCharacter perpetrator, PrankCharacter target) : base(effectRemoved, perpetrator, target)
		{
			LostTags = effectRemoved.AppliedTags;
			ReceivedTags = effectAdded.AppliedTags;
		}

		public override string ToString()
		{
			var builder = new StringBuilder();
			builder.AppendFormat("Converted tags: [{0}] -> [{1}] FROM(", Perpetrator.UniqueId, Target.UniqueId);
			// Tags are joined with single spaces, so lost tags a and b with received tag c print
			// as FROM(#a #b) TO(#c). Empty arrays print as FROM() TO().
			for (var i = 0; i < LostTags.Length; i++)
			{
				builder.Append("#").Append(LostTags[i]);
				if (i < LostTags.Length - 1)
				{
					builder.Append(' ');
				}
			}
			builder.Append(") TO(");
			for (var i = 0; i < ReceivedTags.Length; i++)
			{
				builder.Append("#").Append(ReceivedTags[i]);
				if (i < ReceivedTags.Length - 1)
				{
					builder.Append(' ');
				}
			}
			builder.Append(")");

			return builder.ToString();
		}
	}
}
