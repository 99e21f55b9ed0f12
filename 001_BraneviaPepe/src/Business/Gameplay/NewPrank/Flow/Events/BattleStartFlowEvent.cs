/*
 * Flow event announcing battle start with the list of all characters, set once at construction.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Events
{
	public class BattleStartFlowEvent : BasePrankFlowEvent
	{
		public BattleStartFlowEvent(IList<PrankCharacter> allCharacters)
		{
			AllCharacters = allCharacters;
		}

		public IList<PrankCharacter> AllCharacters { get; private set; }
	}
}
