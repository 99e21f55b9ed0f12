/*
 * Maps target cells to ETargetType using the lookup in SimpleDictionaryParser. An empty cell, a
 * single space or "None" returns the fallback given at construction, and any other unlisted text
 * throws.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Parsers
{
    public class NewPrankEffectTargetTypeParser : SimpleDictionaryParser<ETargetType>
    {
        /// <summary>
        /// Read when the table is first built during Parse, after the constructor has stored it, so
        /// the fallback is always in place.
        /// </summary>
        private readonly ETargetType _fallbackTargetType;

        public NewPrankEffectTargetTypeParser(ETargetType fallbackTargetType)
        {
            _fallbackTargetType = fallbackTargetType;
        }

        protected override Dictionary<string, ETargetType> CreateParseDictionary()
        {
            // Case-sensitive and exact: "Target Enemy" gives SelectedTarget, but "target enemy" or
            // two spaces throws.
            Dictionary<string, ETargetType> parseDictionary = new Dictionary<string, ETargetType>()
            {
                { "Self", ETargetType.Self },
                { "Target Enemy", ETargetType.SelectedTarget },
                { "Turn Owner", ETargetType.TurnOwner },
                { "All Allies", ETargetType.AllAllies },
                { "All Enemies", ETargetType.AllEnemies },
                { "All Characters", ETargetType.AllCharacters },
                { "Any Ally", ETargetType.AnyAlly },
                { "Any Enemy", ETargetType.AnyEnemy },
                { "Any Character", ETargetType.AnyCharacter },
                { "Each Ally", ETargetType.EachAlly },
                { "Each Enemy", ETargetType.EachEnemy },
                { "Each Character", ETargetType.EachCharacter },
                { "Random Ally", ETargetType.RandomAlly },
                { "Random Enemy", ETargetType.RandomEnemy },
                { "Random Character", ETargetType.RandomCharacter },
                { "Conditional Target X", ETargetType.ConditionalTargetX },
                { "Conditional Target Z", ETargetType.ConditionalTargetZ },
                // fallback for empty
                { "", _fallbackTargetType },
                { " ", _fallbackTargetType },
                { "None", _fallbackTargetType },
            };

            return parseDictionary;
        }
    }
}
