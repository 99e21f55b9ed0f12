/*
 * Maps skill type names from imported data to ESkillType through the SimpleDictionaryParser table
 * below.
 */
using System;
using System.Collections.Generic;

using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Battle.DataImport.Parsers
{
	public class NewPrankSkillTypeParser : SimpleDictionaryParser<ESkillType>
	{
		protected override Dictionary<string, ESkillType> CreateParseDictionary()
		{
			// Keys compare case-insensitively. "on tap" is the name for ESkillType.Active, and
			// "none" maps to ESkillType.None.
			var parseDictionary = new Dictionary<string, ESkillType>(StringComparer.OrdinalIgnoreCase)
			{
				{ "on tap", ESkillType.Active },
				{ "none", ESkillType.None },
				{ "invisible", ESkillType.Invisible },
				{ "passive", ESkillType.Passive },
				{ "friendship", ESkillType.Friendship },
				{ "rivalry", ESkillType.Rivalry },
				{ "nemesis", ESkillType.Nemesis },
				{ "injectable", ESkillType.Injectable },
			};

			return parseDictionary;
		}
	}
}
