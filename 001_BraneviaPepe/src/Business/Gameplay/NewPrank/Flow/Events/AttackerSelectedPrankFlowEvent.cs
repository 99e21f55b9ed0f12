/*
 * Flow event carrying the character that was picked as the attacker.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{
	public class AttackerSelectedPrankFlowEvent : BasePrankFlowEvent
	{
		public PrankCharacter Attacker;
	}
}
