/*
 * Prank view exception that carries only a caller-supplied message.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exception.PrankView
{
	public class HelperNotFoundException : PrankViewException
	{
		public HelperNotFoundException(string s) : base(s)
		{
		}
	}
}
