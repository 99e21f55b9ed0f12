/*
 * Switches the prank view to the stage named by the single argument. The name is parsed
 * case-insensitively into EStage and passed to SetStage.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView.Commands;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Stages;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
	public class EnterCommandProcessor : BaseCommandProcessor
	{
		public EnterCommandProcessor(IPrankViewManager prankViewManager)
			: base(prankViewManager)
		{
		}
		
		protected override void ExecuteCommand(IList<string> args)
		{
            if (args.Count != 1)
            {
				throw new InvalidCommandArgumentsException(
					"[EnterCommandProcessor] enter", args);
			}
		    // Enum.Parse throws ArgumentException for a name that is not an EStage member, so an
		    // unknown stage name never reaches SetStage.
		    EStage enter = (EStage)Enum.Parse(typeof(EStage), args[0], true);
			_prankViewManager.SetStage(enter);
		}
	}
}
