/*
 * Maps stat names from imported skill data to ECharacterStat through the SimpleDictionaryParser
 * table below.
 */
using System;
using System.Collections.Generic;

using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Battle.DataImport.Parsers
{
	public class NewPrankEffectStatParser : SimpleDictionaryParser<ECharacterStat>
	{
		protected override Dictionary<string, ECharacterStat> CreateParseDictionary()
		{
			// Keys compare case-insensitively, so "max hp" matches "Max HP". "Turn Meter" is the
			// name for ECharacterStat.ActionTimer, and current and max health are separate keys.
			var parseDictionary = new Dictionary<string, ECharacterStat>(StringComparer.OrdinalIgnoreCase)
			{
				{ "Current HP", ECharacterStat.CurrentHealth },
				{ "Max HP", ECharacterStat.MaxHealth },
				{ "Attack", ECharacterStat.Attack },	
				{ "Defense", ECharacterStat.Defense },
				{ "Speed", ECharacterStat.Speed },
				{ "Counter Chance", ECharacterStat.CounterChance },
				{ "Critical Chance", ECharacterStat.CriticalChance },
				{ "Dodge Chance", ECharacterStat.DodgeChance },
				{ "Lifesteal", ECharacterStat.Lifesteal },
				{ "Ignore Defense", ECharacterStat.IgnoreDefense },
				{ "Ignore Dodge", ECharacterStat.IgnoreDodge },
				{ "Turn Meter", ECharacterStat.ActionTimer },
			};

			return parseDictionary;
		}
	}
}
