/*
 * Prank view exception for a missing helper, carrying the caller's message.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView
{
    public class HelperNotFoundException : PrankViewException
    {
        public HelperNotFoundException(string s) : base(s)
        {
        }
    }
}
