/*
 * Accepts a command and does nothing with it. The arguments are ignored, but the base class still
 * updates the sender prefix.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
	public class PrankCommandProcessor : BaseCommandProcessor
	{
		public PrankCommandProcessor(
			IPrankViewManager prankViewManager)
			: base(prankViewManager)
		{
		}

		protected override void ExecuteCommand(IList<string> args)
		{
		}
	}
}
