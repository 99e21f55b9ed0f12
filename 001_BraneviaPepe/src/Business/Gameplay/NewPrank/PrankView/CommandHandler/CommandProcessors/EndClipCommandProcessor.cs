/*
 * Handles an endclip command that takes no arguments by asking the view manager to force the clip
 * to end. Any argument makes it throw InvalidCommandArgumentsException before ForceEndClip is
 * reached.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView.Commands;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
	public class EndClipCommandProcessor : BaseCommandProcessor
	{
		public EndClipCommandProcessor(IPrankViewManager prankViewManager)
			: base(prankViewManager)
		{

		}

	    protected override void ExecuteCommand(IList<string> args)
	    {
            if (args.Count != 0)
            {
                throw new InvalidCommandArgumentsException(
                    "[EnterCommandProcessor] endclip", args);
            }

			_prankViewManager.ForceEndClip();
	    }
	}
}
