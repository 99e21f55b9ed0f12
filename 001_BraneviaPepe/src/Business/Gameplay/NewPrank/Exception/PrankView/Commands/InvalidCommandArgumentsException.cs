/*
 * Prank view exception whose command form quotes the command with its arguments joined by spaces.
 * For example, "Jump" with ["a", "b"] gives "Invalid Jump command arguments list : 'Jump a b'".
 */
using System.Collections.Generic;
using System.Linq;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exception.PrankView.Commands
{
	public class InvalidCommandArgumentsException : PrankViewException
	{
		public InvalidCommandArgumentsException(string s) : base(s)
		{
		}

		public InvalidCommandArgumentsException(string commandName, IList<string> args) : base (GetExceptionMessage(commandName, args))
		{
		}

		private static string GetExceptionMessage(string commandName, IList<string> args)
		{
			return "Invalid " + commandName + " command arguments list : '" + commandName + " " + string.Join(" ", args.ToArray()) + "'";
		}
	}
}
