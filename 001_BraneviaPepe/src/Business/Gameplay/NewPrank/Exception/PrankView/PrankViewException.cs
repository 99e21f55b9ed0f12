/*
 * Base for view-side prank gameplay exceptions, which always takes a message.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exception.PrankView
{
	public class PrankViewException : PrankGameplayException
	{
		public PrankViewException(string s) : base(s)
		{
		}
	}
}
