/*
 * Prank view exception that carries only a caller-supplied message.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exception.PrankView
{
	public class FollowerObjectNotFoundException : PrankViewException
	{
		public FollowerObjectNotFoundException(string s) : base(s)
		{
		}
	}
}
