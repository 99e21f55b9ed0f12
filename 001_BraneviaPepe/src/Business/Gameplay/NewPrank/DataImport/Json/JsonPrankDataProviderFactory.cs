/*
 * Builds the prank data providers from one JSON string by running JsonCharacterDataParser once in
 * the constructor and keeping its results. Global values and skills each get one shared provider.
 * Every character lookup creates a new provider that wraps the parsed CharacterData and the shared
 * skill provider. Stats are computed on demand from base values and curves, and skill lists are
 * assembled from starting skills plus evolution unlocks.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using Branevia.Util;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.DataImport.Json
{
	public class JsonPrankDataProviderFactory : IPrankDataProviderFactory
	{
		private readonly JsonSkillDataProvider _skillDataProvider;
		private readonly JsonGlobalPrankDataProvider _globalDataProvider;
		private readonly JsonCharacterDataParser _parser;

		public JsonPrankDataProviderFactory(string json)
		{
			_parser = new JsonCharacterDataParser(json);
			_globalDataProvider = new JsonGlobalPrankDataProvider(_parser.GlobalData);
			_skillDataProvider = new JsonSkillDataProvider();
		}

		public IEnumerable<string> GetAvailableCharacterNames()
		{
			return _parser.CharacterDataByName.Keys;
		}

		public IEnumerable<string> GetAvailableCharacterIds()
		{
			return _parser.CharacterDataById.Keys;
		}

		public IGlobalPrankDataProvider GetGlobalDataProvider()
		{
			return _globalDataProvider;
		}

		public ISkillDataProvider GetSkillDataProvider()
		{
			return _skillDataProvider;
		}

		public ICharacterDataProvider GetCharacterDataProviderById(string characterId)
		{
			return new JsonCharacterDataProvider(GetCharacterData(_parser.CharacterDataById, characterId), _skillDataProvider);
		}

		public ICharacterDataProvider GetCharacterDataProviderByName(string characterName)
		{
			return new JsonCharacterDataProvider(GetCharacterData(_parser.CharacterDataByName, characterName), _skillDataProvider);
		}

		/// <summary>
		/// An unknown id or name falls back to the first entry of the name dictionary instead of
		/// failing. With no characters parsed, First throws InvalidOperationException.
		/// </summary>
		private CharacterData GetCharacterData(IDictionary<string, CharacterData> dictionary, string key)
		{
			CharacterData charData;
			if (dictionary.TryGetValue(key, out charData))
				return charData;

			charData = _parser.CharacterDataByName.First().Value;	// fallback...
			return charData;
		}

		private struct JsonGlobalPrankDataProvider : IGlobalPrankDataProvider
		{
			private readonly Dictionary<EGlobalPrankVariable, float> _globalVariableMap;

			public JsonGlobalPrankDataProvider(Dictionary<EGlobalPrankVariable, float> globalMap)
			{
				_globalVariableMap = globalMap;
			}

			/// <summary>
			/// A missing variable reads as 0, so an absent row in the global sheet looks the same
			/// as an explicit 0.
			/// </summary>
			public float GetGlobalVariableValue(EGlobalPrankVariable variable)
			{
				float returnValue;
				if (_globalVariableMap.TryGetValue(variable, out returnValue))
				{
					return returnValue;
				}

				return 0.0f;
			}
		}

		/// <summary>
		/// Delegates each lookup to a NewPrankSkillImporter built in its constructor, and the
		/// factory shares one instance across all character providers.
		/// </summary>
		private class JsonSkillDataProvider : ISkillDataProvider
		{
			private readonly Business.Gameplay.NewPrank.TempDataImport.NewPrankSkillImporter _skillImporter;

			public JsonSkillDataProvider ()
			{
				_skillImporter = new TempDataImport.NewPrankSkillImporter();
			}

			public ISkill GetSkill (string skillId)
			{
				return _skillImporter.GetSkill(skillId);
			}
		}

		private struct JsonCharacterDataProvider : ICharacterDataProvider
		{
			private readonly CharacterData _characterData;
			private readonly ISkillDataProvider _skillDataProvider;
			private readonly List<string> _allUnlockableSkills;

			/// <summary>
			/// _allUnlockableSkills is computed once here: starting skills first, then evo unlocks
			/// with null and "none" gaps removed.
			/// </summary>
			public JsonCharacterDataProvider(CharacterData characterData, ISkillDataProvider skillDataProvider)
			{
				_characterData = characterData;
				_skillDataProvider = skillDataProvider;
				_allUnlockableSkills = new List<string>();
				_allUnlockableSkills.AddRange(characterData.StartingSkills);
				_allUnlockableSkills.AddRange(characterData.SkillsUnlockedAtEvo.Where(IsValidSkillId));
			}

			public string CharacterName
			{
				get { return _characterData.CharacterName; }
			}

			public string CharacterId
			{
				get { return _characterData.CharacterId; }
			}

			public IEnumerable<string> Tags
			{
				get { return _characterData.Tags; }
			}

			/// <summary>
			/// Computes base times level curve at level, times quality curve at quality, plus
			/// evolution curve at evolution, skipping any missing curve. For example, base 100,
			/// level 1.2, quality 1.5 and evo 10 give 190, and RoundToInt rounds halves to even.
			/// </summary>
			public int GetStat(ECharacterStat attribute, int quality, int level, int evolution)
			{
				AttributeData attributeData = _characterData.GetAttributeData(attribute); // for attributes with no side
				if (attributeData != null)
				{
					float value = attributeData.BaseValue;
					if (attributeData.LevelCurve != null)
					{
						value *= attributeData.LevelCurve.Evaluate(level);
					}

					if (attributeData.QualityCurve != null)
					{
						value *= attributeData.QualityCurve.Evaluate(quality);
					}

					if (attributeData.EvolutionCurve != null)
					{
						value += attributeData.EvolutionCurve.Evaluate(evolution);
					}

					return Mathf.RoundToInt(value);
				}

				DebugLog.ErrorFormat(Branevia.Util.ELogCategory.Prank, "[GetCharacterStat] Could not read data for character:{0} / stat:{1}", CharacterName, attribute);
				return 0;
			}

			/// <summary>
			/// Returns only the step between evolution-1 and evolution, rounded. For example, curve
			/// values 10 and 15 give 5.
			/// </summary>
			public int GetEvolutionBonus(ECharacterStat attribute, int evolution)
			{
				AttributeData attributeData = _characterData.GetAttributeData(attribute);
				if (attributeData != null && attributeData.EvolutionCurve != null)
				{
					return Mathf.RoundToInt(attributeData.EvolutionCurve.Evaluate(evolution) - attributeData.EvolutionCurve.Evaluate(evolution - 1));
				}

				return 0;
			}

			/// <summary>
			/// Returns the parsed list itself, so a caller that modifies it changes the character
			/// data every provider sees.
			/// </summary>
			public IList<string> GetStartingSkills()
			{
				return _characterData.StartingSkills;
			}

			public IList<string> GetEvolutionSkillUnlocks()
			{
				return _characterData.SkillsUnlockedAtEvo;
			}

			private static bool IsValidSkillId(string skillId)
			{
				return !(string.IsNullOrEmpty(skillId) || skillId.Trim().Equals("none", System.StringComparison.InvariantCultureIgnoreCase));
			}

			/// <summary>
			/// Starts from the starting skills, then walks unlock slots 0 through evolution, capped
			/// by the list length. Slots with no skill data are logged and skipped. A skill whose
			/// data names a Dependency first removes every entry equal to it, so starting ["Punch"]
			/// plus "Punch2" depending on "Punch" gives ["Punch2"].
			/// </summary>
			public IList<string> GetSkillsAtEvolution(int evolution)
			{
				List<string> skills = new List<string>();
				skills.AddRange (_characterData.StartingSkills);
				for (int i = 0; i <= evolution && i < _characterData.SkillsUnlockedAtEvo.Count; i++)
				{
					var skillId = _characterData.SkillsUnlockedAtEvo[i];
					if (!IsValidSkillId(skillId))
						continue;
						
					var skillData = _skillDataProvider.GetSkill (skillId);
					if (skillData == null)
					{
						DebugLog.WarningFormat(ELogCategory.Prank, "[GetSkillsAtEvolution] No data found for skill {0}", skillId );
						continue;
					}
					
					if (!string.IsNullOrEmpty (skillData.Dependency))
					{
						skills.RemoveAll (item => item == skillData.Dependency);
					}
					skills.Add (skillId);
				}

				return skills;
			}

			public IList<string> GetAllUnlockableSkills()
			{
				return _allUnlockableSkills;
			}
		}
	}
}
