/*
 * Turns a fade command with zero or one argument into a FadeCommandMessage, which it raises
 * through MessageRouter. A short direction word is mapped to a fade type name. The _fadeIn flag
 * makes a fade with no argument alternate: the first gives a circle fade, the next a fade out,
 * then a circle fade again.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView.Commands;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Command.Message;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Command.Processor
{
	public class FadeCommandProcessor : ICommandProcessor
	{
		bool _fadeIn = false;

		public void ExecuteCommand(IList<string> args, ISceneObject sender)
		{
			FadeCommandMessage fadeCommand = new FadeCommandMessage();
			
			if (args.Count > 1)
			{
				throw new InvalidCommandArgumentsException(
					"[FadeCommandProcessor] fade", args);
			}
			
			string fadeType;
			
			// With no argument the flag picks the opposite of the last fade. False gives "circle"
			// and true gives "out".
			if (args.Count == 0)
			{
				string inOut = _fadeIn ? "out" : "circle";
				fadeType = inOut;
			}
			else
			{
				fadeType = args[0];
			}
			
			// The flag is set before the switch, so every directional fade marks a fade-in as
			// active. Only "out" clears it again.
			_fadeIn = true;
			
			fadeCommand.FadeOut = false;
			
			switch (fadeType)
			{
				case "out":
					fadeCommand.FadeOut = true;
					_fadeIn = false;
					break;
				case "circle":
					fadeCommand.FadeType = "FADE_CIRCLE";
					break;
				case "top":
					fadeCommand.FadeType = "FADE_TOP_DOWN";
					break;
				case "down":
					fadeCommand.FadeType = "FADE_DOWN_TOP";
					break;
				case "left":
					fadeCommand.FadeType = "FADE_LEFT_RIGHT";
					break;
				case "right":
					fadeCommand.FadeType = "FADE_RIGHT_LEFT";
					break;
				default:
					throw new PrankViewException("[FadeCommandProcessor] Invalid fade type: 'fade " + fadeType + "'");
			}
			
			MessageRouter.RaiseMessage(fadeCommand);
		}
		
		public void Dispose()
		{
			
		}
		
	}
}
