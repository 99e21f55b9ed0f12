/*
 * Turns a comma-separated list of resistance names into an array of distinct EPrankEffectResist
 * values. A private SimpleDictionaryParser subclass holds the name table. One static instance of
 * it is shared by every NewPrankEffectResistanceParser object. Each trimmed token is looked up and
 * its values are collected into a set, which is then copied to the returned array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.DataImport.Parsers
{
	public class NewPrankEffectResistanceParser
	{
		private class PrankEffectResistParser : SimpleDictionaryParser<EPrankEffectResist[]>
		{
			protected override Dictionary<string, EPrankEffectResist[]> CreateParseDictionary()
			{
				// Values are arrays and Parse adds every element, so an entry may list several
				// resistances; each entry here lists one. Keys compare case-insensitively.
				var parseDictionary = new Dictionary<string, EPrankEffectResist[]>(StringComparer.OrdinalIgnoreCase)
				{
					{ "ignore defense", new EPrankEffectResist[] { EPrankEffectResist.IgnoreDefense } },
					{ "action timer up", new EPrankEffectResist[] { EPrankEffectResist.ActionTimerUp } },
					{ "action timer down", new EPrankEffectResist[] { EPrankEffectResist.ActionTimerDown } },
					{ "steal status effect", new EPrankEffectResist[] { EPrankEffectResist.StealStatusEffect } },
					{ "critical hit", new EPrankEffectResist[] { EPrankEffectResist.CriticalHit } },
					{ "remove positive status effect", new EPrankEffectResist[] { EPrankEffectResist.RemovePositiveStatusEffect } },
					{ "remove negative status effect", new EPrankEffectResist[] { EPrankEffectResist.RemoveNegativeStatusEffect } },
					{ "lifesteal", new EPrankEffectResist[] { EPrankEffectResist.Lifesteal } },
				};

				return parseDictionary;
			}
		}

		private static readonly PrankEffectResistParser _parser = new PrankEffectResistParser();

		public EPrankEffectResist[] Parse(string statusEffectTypeList, bool throwErrors = true)
		{
			// The set uses PrankEffectResistEqualityComparer and drops repeats, so "lifesteal,
			// Lifesteal" yields a single Lifesteal. HashSet enumeration order is not tied to the
			// input order.
			var statusEffectTypeSet = new HashSet<EPrankEffectResist>(PrankEffectResistEqualityComparer.Instance);

			var statusEffectTypeTokens = statusEffectTypeList.Split(',');
			for (int i = 0; i < statusEffectTypeTokens.Length; ++i)
			{
				var statusEffectTypeTrimmedString = statusEffectTypeTokens[i].Trim();

				try
				{
					var parsedResistances = _parser.Parse(statusEffectTypeTrimmedString);
					for (int j = 0; j < parsedResistances.Length; ++j)
					{
						statusEffectTypeSet.Add(parsedResistances[j]);
					}
				}
				catch (ArgumentException)
				{
					// With throwErrors false, a token whose lookup throws ArgumentException is
					// skipped and the remaining tokens still parse. With true, the first such
					// exception propagates.
					if (throwErrors)
					{
						throw;
					}
				}
			}

			// An empty result throws only when throwErrors is true; otherwise an empty array is
			// returned, for example when every name is unknown.
			if (statusEffectTypeSet.Count <= 0 && throwErrors)
			{
				throw new ArgumentException("No prank effect resistances parsed from string \"" + statusEffectTypeList + "\"");
			}

			var statusEffectTypes = statusEffectTypeSet.ToArray();
			statusEffectTypeSet.Clear();

			return statusEffectTypes;
		}
	}
}
