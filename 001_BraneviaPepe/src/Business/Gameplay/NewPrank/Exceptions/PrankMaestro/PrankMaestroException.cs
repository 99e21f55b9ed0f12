/*
 * Exception for prank maestro errors, derived from the general prank gameplay exception.
 */
using Branevia.Pepe.Battle.Exceptions;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankMaestro
{
    public class PrankMaestroException : PrankGameplayException
    {
        public PrankMaestroException(string msg) : base(msg)
        {

        }
    }
}
