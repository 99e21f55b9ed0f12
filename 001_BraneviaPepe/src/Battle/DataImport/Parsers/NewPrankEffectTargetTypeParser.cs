/*
 * Turns target-type text from imported data into ETargetType values, matching names without regard
 * to case. The base class builds the table lazily on the first Parse call, and any text not listed
 * makes Parse throw.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Battle.DataImport.Parsers
{
    public class NewPrankEffectTargetTypeParser : SimpleDictionaryParser<ETargetType>
    {
        /// <summary>
        /// Returned for the "None" entry and the two blank-looking entries at the end of the table.
        /// It is stored in the constructor, before any Parse call can build the table, so the table
        /// always sees it.
        /// </summary>
        private readonly ETargetType _fallbackTargetType;

        public NewPrankEffectTargetTypeParser(ETargetType fallbackTargetType)
        {
            _fallbackTargetType = fallbackTargetType;
        }

        protected override Dictionary<string, ETargetType> CreateParseDictionary()
        {
            // With OrdinalIgnoreCase, "self" and "SELF" both match "Self". Two keys that differ
            // only in case would therefore collide, and the collection initializer's Add would
            // then throw ArgumentException on the first Parse.
            Dictionary<string, ETargetType> parseDictionary = new Dictionary<string, ETargetType>(StringComparer.OrdinalIgnoreCase)
            {
                {"Self", ETargetType.Self},
                {"Target Enemy", ETargetType.SelectedTarget},
                {"Turn Owner", ETargetType.TurnOwner},                
                {"All Team Members", ETargetType.AllTeamMembers},
                {"All Allies", ETargetType.AllAllies},
                {"All Enemies", ETargetType.AllEnemies},
                {"All Characters", ETargetType.AllCharacters},            
                {"Any Team Member", ETargetType.AnyTeamMember},
                {"Any Ally", ETargetType.AnyAlly},
                {"Any Enemy", ETargetType.AnyEnemy},                      
                {"Any Character", ETargetType.AnyCharacter},
                {"Each Team Member", ETargetType.EachTeamMember},
                {"Each Ally", ETargetType.EachAlly},
                {"Each Enemy", ETargetType.EachEnemy},
                {"Each Character", ETargetType.EachCharacter},
                {"Random Team Member", ETargetType.RandomTeamMember},
                {"Random Ally", ETargetType.RandomAlly},
                {"Random Enemy", ETargetType.RandomEnemy},
                {"Random Character", ETargetType.RandomCharacter},
                {"Previous Target", ETargetType.PreviousTarget},
                {"Conditional Target X", ETargetType.ConditionalTargetX},
                {"Conditional Target Z",ETargetType.ConditionalTargetZ},
                {string.Empty, _fallbackTargetType},
                {" ", _fallbackTargetType},
                {"None", _fallbackTargetType}
            };
            
            return parseDictionary;
        }
    }
}
