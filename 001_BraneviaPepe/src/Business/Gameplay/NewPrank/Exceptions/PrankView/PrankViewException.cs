/*
 * Base type for prank view errors, derived from the prank gameplay exception.
 */
using Branevia.Pepe.Battle.Exceptions;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView
{
    public class PrankViewException : PrankGameplayException
    {
        public PrankViewException(string s) : base(s)
        {
        }
    }
}
