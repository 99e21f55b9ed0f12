/*
 * Maps stat names in data cells to ECharacterStat, using the lookup in SimpleDictionaryParser.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.TempDataImport.Parsers
{
    public class NewPrankEffectStatParser : SimpleDictionaryParser<ECharacterStat>
    {
        protected override Dictionary<string, ECharacterStat> CreateParseDictionary()
        {
            // The default comparer makes lookups exact and case-sensitive, so "Max HP" parses
            // while "max hp" or "Max HP " throws.
            Dictionary<string, ECharacterStat> parseDictionary = new Dictionary<string, ECharacterStat>
            {
                { "Turn Meter", ECharacterStat.ActionTimer },
                { "Speed", ECharacterStat.ActionTimerSpeed },
                { "Attack", ECharacterStat.Attack },
                { "Defense", ECharacterStat.Defense },
                { "Critical Chance", ECharacterStat.Critical },
                { "Counter Chance", ECharacterStat.CounterChance },
                { "Dodge Chance", ECharacterStat.DodgeChance },
                { "Current HP", ECharacterStat.CurrentHealth },
                { "Max HP", ECharacterStat.MaxHealth },
                { "Lifesteal", ECharacterStat.Lifesteal },
            };

            return parseDictionary;
        }
    }
}
