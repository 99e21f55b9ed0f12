/*
 * Prank view exception for a command whose argument list is invalid. The list form quotes the
 * whole command line back. For example, command "move" with args "a", "b" gives "Invalid move
 * command arguments list : 'move a b'".
 */
using System.Collections.Generic;
using System.Linq;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView.Commands
{
    public class InvalidCommandArgumentsException : PrankViewException
    {
        public InvalidCommandArgumentsException(string s) : base(s)
        {
        }

        public InvalidCommandArgumentsException(string commandName, IList<string> args) : base(GetExceptionMessage(commandName, args))
        {

        }

        private static string GetExceptionMessage(string commandName, IList<string> args)
        {
            return "Invalid " + commandName + " command arguments list : '" + commandName + " " + string.Join(" ", args.ToArray()) + "'";
        }
    }
}
