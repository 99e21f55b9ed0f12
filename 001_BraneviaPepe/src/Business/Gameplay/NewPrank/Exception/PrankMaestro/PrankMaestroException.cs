/*
 * Prank gameplay exception subtype for the maestro area, which always takes a message.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exception.PrankMaestro
{
	public class PrankMaestroException : PrankGameplayException
	{
		public PrankMaestroException(string msg) : base(msg)
		{}
	}
}
