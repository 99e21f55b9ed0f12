/*
 * Base error for battle rules; TickStrategy throws it when ticking cannot progress.
 */
using System;

namespace Branevia.Pepe.Battle.Exceptions
{
    public class PrankGameplayException : Exception
    {
        public PrankGameplayException(string message) : base(message)
        {
        }
    }
}
