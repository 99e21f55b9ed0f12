/*
 * Triggers reactions through the view manager from a single argument. "attacker" runs the
 * attacker's reaction and "defender" runs the defenders' reactions. Anything else, or any other
 * argument count, throws.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView.Commands;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
	public class ReactionCommandProcessor : BaseCommandProcessor
	{
		const string _attackerCommandArg = "attacker";
		const string _defenderCommandArg = "defender";

		public ReactionCommandProcessor(IPrankViewManager prankViewManager)
			: base(prankViewManager)
		{

		}
		
		protected override void ExecuteCommand(IList<string> args)
		{
			if (args.Count != 1)
			{
				throw new InvalidCommandArgumentsException(
					"[ReactionCommandProcessor] reaction", args);
			}

			// The match is ordinal and case-sensitive, unlike the role-name mapping in the base
			// class, so "Attacker" throws here.
			if (string.Equals(args[0], _attackerCommandArg))
			{
				_prankViewManager.ExecuteAttackerReaction();
			}
			else if (string.Equals(args[0], _defenderCommandArg))
			{
				_prankViewManager.ExecuteDefendersReactions();
			}
			else
			{
				throw new InvalidCommandArgumentsException(
					"[ReactionCommandProcessor] reaction", args);
			}
		}
	}
}
