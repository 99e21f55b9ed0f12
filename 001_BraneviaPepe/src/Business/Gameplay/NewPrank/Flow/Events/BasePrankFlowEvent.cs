/*
 * Empty common base type for every event a prank flow yields.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{
	public class BasePrankFlowEvent
	{
	}
}
