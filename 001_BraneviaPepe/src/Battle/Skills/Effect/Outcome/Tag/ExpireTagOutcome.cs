/*
 * Records the tags a character lost when a timed effect expired, taken from that effect's applied
 * tags.
 */
using System.Text;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag
{
	public class ExpireTagOutcome : BaseEffectOutcome<BaseTimedEffect>, ILoseTagOutcome
	{
		public string[] LostTags { get; private set; }

		public ExpireTagOutcome(BaseTimedEffect effect, PrankCharacter perpetrator, PrankCharacter target) : base(effect, perpetrator, target)
		{
			LostTags = effect.AppliedTags;
		}

		public override string ToString()
		{
			var builder = new StringBuilder();
			builder.AppendFormat("Expired tags [{0}]: (", Perpetrator.UniqueId);
			for (var i = 0; i < LostTags.Length; i++)
			{
				// Every tag gets a leading space, so tags a and b print as ( #a #b). Only the
				// perpetrator id is shown.
				builder.Append(" #").Append(LostTags[i]);
			}
			builder.Append(")");

			return builder.ToString();
		}
	}
}
