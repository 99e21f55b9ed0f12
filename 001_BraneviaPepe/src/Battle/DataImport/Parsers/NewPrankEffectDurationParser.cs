/*
 * Reads a skill effect's duration cell into an EffectDuration. The cell may hold a keyword, a
 * single count, or a two-number range. The condition text only matters for a zero count, where it
 * chooses the tick event.
 */
using System;

using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.DataImport.Parsers
{
	public static class NewPrankEffectDurationParser
	{
		private const string _instantDurationId = "instant", _permanentDurationId = "permanent", _toggleDurationId = "toggle";
		private const string _onDamageActivationCondition = "x has tag y on damage activation";


		public static EffectDuration Parse(string conditionContent, string durationContent, EDurationTickEvent defaultTickEvent = EDurationTickEvent.TurnEnd)
		{
			// Keyword matching uses the trimmed, lowercased copy, so " Permanent " maps to
			// EffectDuration.Permanent.
			string durationString = durationContent.Trim().ToLowerInvariant();

			if (string.Equals(durationString, _instantDurationId, StringComparison.OrdinalIgnoreCase))	return EffectDuration.Instant;
			if (string.Equals(durationString, _permanentDurationId, StringComparison.OrdinalIgnoreCase)) return EffectDuration.Permanent;
			if (string.Equals(durationString, _toggleDurationId, StringComparison.OrdinalIgnoreCase)) return EffectDuration.Toggle;

			try
			{
				// Splits the untrimmed input on hyphens and spaces with empty entries dropped, so
				// "2 - 4" and "2-4" both give the tokens 2 and 4.
				string[] tokens = durationContent.Split(new char[] { '-', ' ' }, StringSplitOptions.RemoveEmptyEntries);

				switch (tokens.Length)
				{
					case 1:
						int singleDurationValue = int.Parse(tokens[0]);

						// A zero count becomes a single tick. The tick is
						// EDurationTickEvent.Damage when the condition text equals the on-damage
						// condition apart from case, and EDurationTickEvent.Skill otherwise.
						if (singleDurationValue == 0)
						{
							if (string.Equals(conditionContent, _onDamageActivationCondition, StringComparison.OrdinalIgnoreCase))
							{
								return new EffectDuration(EDurationTickEvent.Damage, 1);
							}

							return new EffectDuration(EDurationTickEvent.Skill, 1);
						}

						return new EffectDuration(defaultTickEvent, singleDurationValue);
					case 2:
						int firstDurationValue = int.Parse(tokens[0]), secondDurationValue = int.Parse(tokens[1]);

						// A range with either bound at zero or below falls out of the switch to
						// the ArgumentException, as does any input that splits into three or more
						// tokens.
						if (firstDurationValue <= 0 || secondDurationValue <= 0)
						{
							break;
						}

						return new EffectDuration(defaultTickEvent, new Interval<int>(firstDurationValue, secondDurationValue));
				}
			}
			catch { }

			// Any failure inside the try is swallowed and reported here as one ArgumentException,
			// for example "abc" or a number too large for int.
			throw new ArgumentException("Invalid duration value found: \"" + durationContent + "\"", "durationContent");
		}
	}
}
