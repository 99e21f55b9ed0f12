/*
 * Records the tags a target received. They come either from an explicit array paired with any
 * effect, or from a timed effect's applied tags.
 */
using System.Text;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag
{
	public class ReceiveTagOutcome : BaseEffectOutcome<BaseEffect>, IReceiveTagOutcome
	{
		public string[] ReceivedTags { get; private set; }

		public ReceiveTagOutcome(string[] tags, BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target) : base(effect, perpetrator, target)
		{
			ReceivedTags = tags;
		}

		public ReceiveTagOutcome(BaseTimedEffect effect, PrankCharacter perpetrator, PrankCharacter target) : base(effect, perpetrator, target)
		{
			ReceivedTags = effect.AppliedTags;
		}

		public override string ToString()
		{
			var builder = new StringBuilder();
			builder.AppendFormat("Received tags: [{0}] -> [{1}]", Perpetrator.UniqueId, Target.UniqueId);
			for (var i = 0; i < ReceivedTags.Length; i++)
			{
				// Each tag is prefixed with a space and #, so tags a and b print as Received tags:
				// [p] -> [t] #a #b. An empty array prints only the header.
				builder.Append(" #").Append(ReceivedTags[i]);
			}

			return builder.ToString();
		}
	}
}
