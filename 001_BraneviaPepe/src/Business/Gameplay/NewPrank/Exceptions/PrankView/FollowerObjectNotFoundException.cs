/*
 * Prank view exception for a missing follower object, carrying the caller's message.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView
{
    public class FollowerObjectNotFoundException : PrankViewException
    {
        public FollowerObjectNotFoundException(string s) : base(s)
        {
        }
    }
}
