/*
 * Loads character definitions from JSON and serves stats and skill lists for one character.
 * JsonCharacterDataParser deserializes a JSON string into JsonCharacterDataFile, copies its tag
 * and skill id arrays, and parses the base value and multiplier strings of each of the five
 * attributes into AttributeData before building a CharacterData. JsonCharacterDataProvider has two
 * constructors: one set from a stats folder reads and caches a CharacterData per character id on
 * first request, and one set from a single CharacterData and a skill provider answers stat,
 * evolution bonus and skill-list queries for that character. The Serializable classes at the end
 * hold the deserialized fields, mostly as strings.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Battle.DataImport.Json.Stats
{
    public static class JsonCharacterDataParser
    {
        public static CharacterData ParseFile(string json, IJsonParser jsonParser)
        {
            JsonCharacterDataFile jsonCharacterDataFile = jsonParser.FromJson<JsonCharacterDataFile>(json);
            CharacterData characterData = ParseFile(jsonCharacterDataFile);
            return characterData;
        }

        /// <summary>
        /// Nothing here catches errors: a null array or attribute throws when its Length or fields
        /// are read, and a base value that int.Parse rejects throws straight to the caller.
        /// </summary>
        public static CharacterData ParseFile(JsonCharacterDataFile jsonCharacterDataFile)
        {
            #region Parsing Basic Data

            string characterId = jsonCharacterDataFile.CharacterId;
            string characterName = jsonCharacterDataFile.CharacterName;

            // Each array is copied so the CharacterData does not share arrays with the
            // deserialized file object.
            string[] combatTags = CopyArray(jsonCharacterDataFile.CombatTags);
            string[] statsScreenTags = CopyArray(jsonCharacterDataFile.StatsScreenTags);
            string[] nemesisTags = CopyArray(jsonCharacterDataFile.NemesisTags);

            string[] startingSkillIds = CopyArray(jsonCharacterDataFile.StartingSkillIds);
            string[] evoSkillIdUnlocks = CopyArray(jsonCharacterDataFile.EvoSkillIdUnlocks);

            Array.Copy(jsonCharacterDataFile.CombatTags, combatTags, jsonCharacterDataFile.CombatTags.Length);
            Array.Copy(jsonCharacterDataFile.StatsScreenTags, statsScreenTags, jsonCharacterDataFile.StatsScreenTags.Length);
            Array.Copy(jsonCharacterDataFile.NemesisTags, nemesisTags, jsonCharacterDataFile.NemesisTags.Length);
            Array.Copy(jsonCharacterDataFile.StartingSkillIds, startingSkillIds, jsonCharacterDataFile.StartingSkillIds.Length);
            Array.Copy(jsonCharacterDataFile.EvoSkillIdUnlocks, evoSkillIdUnlocks, jsonCharacterDataFile.EvoSkillIdUnlocks.Length);

            #region Parsing Attributes

            AttributeData attackData = CreateAttributeData(jsonCharacterDataFile.Attack);
            AttributeData defenseData = CreateAttributeData(jsonCharacterDataFile.Defense);
            AttributeData hpData = CreateAttributeData(jsonCharacterDataFile.Health);
            AttributeData speedData = CreateAttributeData(jsonCharacterDataFile.Speed);
            AttributeData criticalData = CreateAttributeData(jsonCharacterDataFile.Critical);

            #endregion Parsing Attributes

            #endregion Parsing Basic Data

            var characterData = new CharacterData(characterId, characterName, combatTags, statsScreenTags,
                nemesisTags, startingSkillIds, evoSkillIdUnlocks, attackData, defenseData, hpData, speedData, criticalData);

            return characterData;
        }

        /// <summary>
        /// Shallow copy: a new array of the same length holding the same element references; an
        /// empty source gives an empty array and a null source throws.
        /// </summary>
        private static T[] CopyArray<T>(T[] sourceArray)
        {
            T[] copiedArray = new T[sourceArray.Length];
            Array.Copy(sourceArray, copiedArray, sourceArray.Length);
            return copiedArray;
        }

        private static AttributeData CreateAttributeData(JsonAttributeData jsonAttributeData)
        {
            // BaseValue must be an integer string such as "120"; int.Parse throws on null, empty
            // or fractional text like "12.5".
            int baseValue = int.Parse(jsonAttributeData.BaseValue);
            CustomFloat[] qualityMultiplier = ParseArray(jsonAttributeData.QualityMultiplier);
            CustomFloat[] levelMultiplier = ParseArray(jsonAttributeData.LevelMultiplier);
            return new AttributeData(baseValue, qualityMultiplier, levelMultiplier);
        }

        /// <summary>
        /// Parses every string in order, so index i of the result matches index i of the input; an
        /// empty input gives an empty array.
        /// </summary>
        private static CustomFloat[] ParseArray(string[] parseableCustomFloatArray)
        {
            var length = parseableCustomFloatArray.Length;
            var parsedArray = new CustomFloat[length];

            for (int i = 0; i < parseableCustomFloatArray.Length; i++)
            {
                parsedArray[i] = CustomFloat.Parse(parseableCustomFloatArray[i]);
            }

            return parsedArray;
        }
    }

    /// <summary>
    /// GetCharacterData uses the fields set by the folder constructor; the stat and skill members
    /// further down use the CharacterData and skill provider set by the second constructor.
    /// </summary>
    public class JsonCharacterDataProvider : IPrankCharacterDataProvider
    {
        private readonly Dictionary<string, CharacterData> _loadedCharacters;
        private readonly string _statsFolder;
        private readonly IJsonParser _jsonParser;

        public JsonCharacterDataProvider(string statsFolder, IJsonParser jsonParser)
        {
            // Lookups ignore case, so "Hero" and "hero" share one cache entry, loaded from the
            // file named by whichever spelling asked first.
            _loadedCharacters = new Dictionary<string, CharacterData>(StringComparer.OrdinalIgnoreCase);
            _statsFolder = statsFolder;
            _jsonParser = jsonParser;
        }

        public static string GetCharacterDataKey(string characterId)
        {
            // Builds the file stem, e.g. "hero" gives "stats_hero".
            return "stats_" + characterId;
        }

        /// <summary>
        /// Reads from disk only on a cache miss; later calls for the same id, in any letter case,
        /// return the same instance. A file that cannot be read or parsed throws before the Add, so
        /// nothing is cached and the next call tries again.
        /// </summary>
        public CharacterData GetCharacterData(string characterId)
        {
            CharacterData characterData;
            var success = _loadedCharacters.TryGetValue(characterId, out characterData);

            if (!success)
            {
                var characterStatsPath = GetCharacterDataKey(characterId);
                // Plain concatenation, so the folder must end in a separator: "Stats/" and "hero"
                // give "Stats/stats_hero.json", while "Stats" would give "Statsstats_hero.json".
                var characterStatsFullPath = _statsFolder + characterStatsPath + ".json";
                var jsonCharacterData = System.IO.File.ReadAllText(characterStatsFullPath);
                characterData = JsonCharacterDataParser.ParseFile(jsonCharacterData, _jsonParser);
                _loadedCharacters.Add(characterId, characterData);
            }
            return characterData;
        }

        //--------------------------------------------------------------------------------------------------------------
        // One character's data:
        //--------------------------------------------------------------------------------------------------------------
        private readonly CharacterData _characterData;
        /// <summary>
        /// Used only in GetSkillsAtEvolution, to look up the Dependency of each unlocked skill.
        /// </summary>
        private readonly IPrankSkillDataProvider _skillDataProvider;

        /// <summary>
        /// The provider of one character's data; the skill provider tells which skills an unlocked
        /// skill upgrades.
        /// </summary>
        public JsonCharacterDataProvider(CharacterData characterData, IPrankSkillDataProvider skillDataProvider)
        {
            _characterData = characterData;
            _skillDataProvider = skillDataProvider;
        }

        public string CharacterName => _characterData.CharacterName;
        public string CharacterId => _characterData.CharacterId;
        public List<string> Tags => _characterData.Tags;
        public List<string> StatsTags => _characterData.StatsTags;
        public List<string> Nemesis => _characterData.NemesisTags;

        /// <summary>
        /// The base value scaled by the level and quality curves, plus the evolution curve; e.g.
        /// 100 x 1.2 x 1.5 + 10 gives 190.
        /// </summary>
        public int GetStat(ECharacterStat attribute, int quality, int level, int evolution)
        {
            // Order matters: both multipliers apply to the base value before the evolution curve
            // is added, so the evolution bonus is not scaled by level or quality. A null curve is
            // skipped, leaving that step neutral.
            AttributeData attributeData = _characterData.GetAttributeData(attribute);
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

            return BattleMath.RoundToInt(value);
        }

        /// <summary>
        /// Only the gain of this evolution step: curve values 10 at evolution 1 and 25 at 2 give 15
        /// for evolution 2.
        /// </summary>
        public int GetEvolutionBonus(ECharacterStat attribute, int evolution)
        {
            Curve evolutionCurve = _characterData.GetAttributeData(attribute).EvolutionCurve;
            if (evolutionCurve == null)
            {
                return 0;
            }

            // Subtracts the curve value at the previous evolution, so at evolution 0 the curve is
            // also read at -1.
            return BattleMath.RoundToInt(evolutionCurve.Evaluate(evolution) - evolutionCurve.Evaluate(evolution - 1));
        }

        public void GetEvolutionSkillUnlocks(List<string> skillUnlocks)
        {
            // Appends every slot as stored, including empty or "none" entries that the other skill
            // methods filter out.
            skillUnlocks.AddRange(_characterData.SkillsUnlockedAtEvo);
        }

        /// <summary>
        /// The starting skills and those unlocked up to this evolution. An unlocked skill that
        /// upgrades another (its Dependency) takes that skill's place.
        /// </summary>
        public void GetSkillsAtEvolution(int evolution, List<string> skills)
        {
            // Appends to whatever the caller's list already holds, and a dependency removal below
            // also removes matching ids that were there before the call.
            skills.AddRange(_characterData.StartingSkills);
            // Slot i counts as unlocked once evolution reaches i, inclusive, and the loop stops
            // early if the list is shorter. Example: evolution 2 with slots ["none", "b", "c",
            // "d"] skips slot 0, adds "b" and "c", and never reads "d".
            for (int i = 0; i <= evolution && i < _characterData.SkillsUnlockedAtEvo.Count; i++)
            {
                string skillId = _characterData.SkillsUnlockedAtEvo[i];
                if (!IsValidSkillId(skillId))
                {
                    continue;
                }

                string dependency = _skillDataProvider.GetSkill(skillId).Dependency;
                if (!string.IsNullOrEmpty(dependency))
                {
                    // Removes every copy of the upgraded skill, matched without regard to case,
                    // before the upgrade is added, so the upgrade lands at the end of the list
                    // rather than at the old skill's position.
                    skills.RemoveAll(x => string.Equals(x, dependency, StringComparison.OrdinalIgnoreCase));
                }

                skills.Add(skillId);
            }
        }

        /// <summary>
        /// The list is filled on the calling thread, and the callback, if any, runs before this
        /// method returns.
        /// </summary>
        public void GetSkillsAtEvolutionAsync(int evolution, List<string> skills, Action callback)
        {
            GetSkillsAtEvolution(evolution, skills);
            callback?.Invoke();
        }

        /// <summary>
        /// Unlike GetSkillsAtEvolution, this keeps every valid unlock regardless of evolution and
        /// does not remove skills that an unlock upgrades, so an original and its upgrade both
        /// appear; duplicates are not removed.
        /// </summary>
        public void GetAllUnlockableSkills(List<string> unlockableSkills)
        {
            unlockableSkills.AddRange(_characterData.StartingSkills);
            for (int i = 0; i < _characterData.SkillsUnlockedAtEvo.Count; i++)
            {
                if (IsValidSkillId(_characterData.SkillsUnlockedAtEvo[i]))
                {
                    unlockableSkills.Add(_characterData.SkillsUnlockedAtEvo[i]);
                }
            }
        }

        /// <summary>
        /// Empty slots and "none" mark evolutions that unlock no skill.
        /// </summary>
        private static bool IsValidSkillId(string skillId)
        {
            // Trims before comparing, so " None " is treated the same as "none"; a whitespace-only
            // id such as "  " passes the IsNullOrEmpty check and counts as valid.
            return !string.IsNullOrEmpty(skillId) && !skillId.Trim().Equals("none", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Deserialized shape of one character file; every array and attribute must be present because
    /// ParseFile reads them without null checks.
    /// </summary>
    [Serializable]
    public class JsonCharacterDataFile
    {
        public string CharacterId;
        public string CharacterName;

        public string[] CombatTags;
        public string[] StatsScreenTags;
        public string[] NemesisTags;

        public string[] StartingSkillIds;

        public string[] EvoSkillIdUnlocks;

        public JsonAttributeData Attack;
        public JsonAttributeData Defense;
        public JsonAttributeData Health;
        public JsonAttributeData Speed;
        public JsonAttributeData Critical;
    }

    /// <summary>
    /// One attribute as text: an integer base value and two multiplier lists whose entries are
    /// parsed by CustomFloat.Parse.
    /// </summary>
    [Serializable]
    public class JsonAttributeData
    {
        public string BaseValue;
        public string[] QualityMultiplier;
        public string[] LevelMultiplier;
    }

    #region Legacy

    /// <summary>
    /// Holds a whole stats export under a single StatsData object.
    /// </summary>
    [Serializable]
    public class RawJsonCharacterDataFile
    {
        public RawJsonStatsData StatsData;
    }

    /// <summary>
    /// Groups the export into five arrays of row objects, each row holding its values as strings.
    /// </summary>
    [Serializable]
    public class RawJsonStatsData
    {
        public RawJsonStatsExportableCharData[] ExportableCharData;
        public RawJsonStatsExportableTags[] ExportableTags;
        public RawJsonStatsExportableEvo[] ExportableEvo;
        public RawJsonStatsExportableCurve[] ExportableCurves;
        public RawJsonGlobalVariable[] ExportableGlobalVariables;
    }

    [Serializable]
    public class RawJsonStatsExportableCharData
    {
        public string characterId;
        public string characterName;
        public string region;
        public string rarity;
        public string skins;
        public string tags;
        public string nemesis;
        public string attack;
        public string defense;
        public string health;
        public string speed;
        public string critical;
        public string qualityCurveAttack;
        public string qualityCurveDefense;
        public string qualityCurveHealth;
        public string qualityCurveSpeed;
        public string qualityCurveCritical;
        public string levelCurveAttack;
        public string levelCurveDefense;
        public string levelCurveHealth;
        public string levelCurveSpeed;
        public string levelCurveCritical;
        public string evoProgression;
    }

    [Serializable]
    public class RawJsonStatsExportableTags
    {
        public string name;
        public string tagSpecificCharacter;
        public string tagBaseCharacter;
        public string tagRegionShow;
        public string tagArchetypeShow;
        public string tagRaceShow;
        public string tagThemeShow;
        public string tagSpecialShow;
        public string tagTech1;
        public string tagTech2;
        public string tagTech3;
        public string tagTech4;
        public string tagTech5;
        public string tagTech6;
        public string tagTech7;
        public string tagTech8;
        public string tagTech9;
        public string tagTech10;
        public string tagTech11;
        public string tagTech12;
        public string tagTech13;
        public string tagTech14;
        public string tagTech15;
    }

    [Serializable]
    public class RawJsonStatsExportableEvo
    {
        public string curveBaseName;
        public string startingSkillsRelationships;
        public string startingSkill;
        public string startingSkill2;
        public string startingSkillExtra;
        public string _2Skill;
        public string _3Skill;
        public string _4Skill;
        public string _5Skill;
        public string _6Skill;
        public string _7Skill;
        public string _8Skill;
        public string _9Skill;
        public string _10Skill;
        public string _11Skill;
        public string _12Skill;
        public string _13Skill;
        public string _14Skill;
        public string _15Skill;
        public string _16Skill;
        public string _17Skill;
        public string _18Skill;
        public string _19Skill;
        public string _20Skill;
        public string _21Skill;
        public string _22Skill;
        public string _23Skill;
        public string _24Skill;
        public string _25Skill;
        public string _26Skill;
        public string _27Skill;
        public string _28Skill;
        public string _29Skill;
        public string _30Skill;
        public string _31Skill;
        public string _32Skill;
        public string _33Skill;
        public string _34Skill;
        public string _35Skill;
        public string _36Skill;
        public string _37Skill;
        public string _38Skill;
        public string _39Skill;
        public string _40Skill;
    }

    /// <summary>
    /// A named row with one string field per numbered column, _1 to _100.
    /// </summary>
    [Serializable]
    public class RawJsonStatsExportableCurve
    {
        public string curveName;
        public string _1;
        public string _2;
        public string _3;
        public string _4;
        public string _5;
        public string _6;
        public string _7;
        public string _8;
        public string _9;
        public string _10;
        public string _11;
        public string _12;
        public string _13;
        public string _14;
        public string _15;
        public string _16;
        public string _17;
        public string _18;
        public string _19;
        public string _20;
        public string _21;
        public string _22;
        public string _23;
        public string _24;
        public string _25;
        public string _26;
        public string _27;
        public string _28;
        public string _29;
        public string _30;
        public string _31;
        public string _32;
        public string _33;
        public string _34;
        public string _35;
        public string _36;
        public string _37;
        public string _38;
        public string _39;
        public string _40;
        public string _41;
        public string _42;
        public string _43;
        public string _44;
        public string _45;
        public string _46;
        public string _47;
        public string _48;
        public string _49;
        public string _50;
        public string _51;
        public string _52;
        public string _53;
        public string _54;
        public string _55;
        public string _56;
        public string _57;
        public string _58;
        public string _59;
        public string _60;
        public string _61;
        public string _62;
        public string _63;
        public string _64;
        public string _65;
        public string _66;
        public string _67;
        public string _68;
        public string _69;
        public string _70;
        public string _71;
        public string _72;
        public string _73;
        public string _74;
        public string _75;
        public string _76;
        public string _77;
        public string _78;
        public string _79;
        public string _80;
        public string _81;
        public string _82;
        public string _83;
        public string _84;
        public string _85;
        public string _86;
        public string _87;
        public string _88;
        public string _89;
        public string _90;
        public string _91;
        public string _92;
        public string _93;
        public string _94;
        public string _95;
        public string _96;
        public string _97;
        public string _98;
        public string _99;
        public string _100;
    }

    /// <summary>
    /// A name and value pair, both kept as text.
    /// </summary>
    [Serializable]
    public class RawJsonGlobalVariable
    {
        public string variable;
        public string value;
    }

    #endregion
}
