/*
 * Flushes pending feedbacks after a delay taken from the optional first argument. The argument is
 * parsed with the invariant culture, so "0.5" reads as 0.5 under any device locale.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
    public class DamageDelayedCommandProcessor : BaseCommandProcessor
	{
		public DamageDelayedCommandProcessor(IPrankViewManager prankViewManager)
			: base(prankViewManager)
		{
		}
		
		protected override void ExecuteCommand(IList<string> args)
		{
			float delay = 0;
			
			if (args.Count > 0)
			{
				// Text that cannot be parsed leaves delay at 0, because TryParse writes 0 on
				// failure.
				float.TryParse(args[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out delay);
			}
			
			_prankViewManager.FlushFeedbacksDelayed(delay);
		}
	}
}
