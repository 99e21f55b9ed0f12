/*
 * Switches the active camera, through the view manager, to the camera helper named by exactly one
 * argument.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView.Commands;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
	public class ShowCommandProcessor : BaseCommandProcessor
	{
	    private readonly string[] _subHelpers = { "attacker", "defender" };

		public ShowCommandProcessor(IPrankViewManager prankViewManager)
			:base(prankViewManager)
		{
		}
		
		protected override void ExecuteCommand(IList<string> args)
		{
			if (args.Count != 1)
			{
				throw new InvalidCommandArgumentsException(
					"[ShowCommandProcessor] show", args);
			}
			
			ShowCommand(args[0]);
		}
		
		private void ShowCommand(string cameraHelper)
		{
		    // Contains compares case-sensitively, so only the exact names "attacker" and
		    // "defender" are expanded. For example, "attacker" becomes "attackercamera"; other
		    // names pass through unchanged.
		    if (_subHelpers.Contains(cameraHelper))
		    {
		        cameraHelper += "camera";
		    }

			_prankViewManager.SetCamera(cameraHelper);
		}
	}
}
