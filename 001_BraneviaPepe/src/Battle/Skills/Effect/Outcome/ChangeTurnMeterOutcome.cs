/*
 * Records a change to a target's turn meter as its value before and after. Each outcome also gets
 * a sequence number taken from a counter shared by all instances, so results can be shown in
 * creation order.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
	public class ChangeTurnMeterOutcome : BaseEffectOutcome
	{
		public readonly float From;
		public readonly float To;
		// Used to display results in the same order.
		public readonly uint Order;

		private static uint _autoOrder;

		public ChangeTurnMeterOutcome(BaseEffect effect, PrankCharacter perpetrator, PrankCharacter target, float from, float to)
				: base(effect, perpetrator, target)
	    {
			From = from;
			To = to;
			// Reads the shared counter and then increments it, so the first outcome built gets 0
			// and the next gets 1.
			Order = _autoOrder++;
		}

		public override string ToString()
		{
			return string.Format("Change turn meter: {0} - From: {1} - To: {2}", Target.UniqueId, From.ToString("F1"),
					To.ToString("F1"));
		}
	}
}
