using System.Collections.Generic;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Flow.Events
{
    /// <summary>
    /// Holds the caller's list itself, not a copy, so later changes to the roster show through.
    /// </summary>
    public class BattleStartFlowEvent : BasePrankFlowEvent
    {
        public BattleStartFlowEvent(IList<PrankCharacter> allCharacters)
        {
            AllCharacters = allCharacters;
        }
        
        public IList<PrankCharacter> AllCharacters { get; private set; }

        /// <summary>
        /// Every character's description, one after another, for the battle log.
        /// </summary>
        public string CharacterLog => string.Join("\n", AllCharacters);
    }
}
