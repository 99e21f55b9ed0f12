/*
 * Builds all battle data once, in the constructor, from a stats JSON file and a skills folder,
 * then serves it through IPrankDataProvider. The constructor first indexes the curve, evolution
 * and tag-group sheets by their first cell, and only then parses each character row against those
 * indexes, so those sheets must be read before any character. Every index and the character map
 * compare names ignoring case. Global variables go to a JsonGlobalPrankDataProvider, and skills go
 * to one shared JsonSkillDataProvider that every character provider also receives.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.DataImport.Json.Global;
using Branevia.Pepe.Battle.DataImport.Json.Skills;
using Branevia.Pepe.Battle.DataImport.Json.Stats;

namespace Branevia.Pepe.Battle.DataImport.Json
{
    /// <summary>
    /// Battle data read from JSON: every character's stats and the global variables from one stats
    /// file, laid out as the sheets of RawJsonCharacterDataFile, and the skills from the skill files
    /// of a folder. A character row names its tag group, its curves and its evolution row by the
    /// first cell of the rows on the other sheets.
    /// </summary>
    public class JsonPrankDataProvider : IPrankDataProvider
    {
        /// <summary>
        /// Characters keyed by CharacterId, ignoring case; filled only in the constructor.
        /// </summary>
        private readonly Dictionary<string, CharacterData> _characters;
        private readonly JsonGlobalPrankDataProvider _globalDataProvider;
        private readonly JsonSkillDataProvider _skillDataProvider;

        /// <summary>
        /// skillsFolder is joined to the file names by plain concatenation, so it must end with a
        /// path separator.
        /// </summary>
        public JsonPrankDataProvider(string statsFilePath, string skillsFolder, IJsonParser jsonParser)
        {
            RawJsonStatsData statsData = jsonParser.FromJson<RawJsonCharacterDataFile>(File.ReadAllText(statsFilePath)).StatsData;

            _characters = new Dictionary<string, CharacterData>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, Curve> curves = ParseCurves(statsData.ExportableCurves);
            var evolutions = new Dictionary<string, RawJsonStatsExportableEvo>(StringComparer.OrdinalIgnoreCase);
            // A missing sheet becomes an empty array, so no evolutions are known; a later row with
            // the same curveBaseName replaces an earlier one.
            foreach (RawJsonStatsExportableEvo evo in statsData.ExportableEvo ?? new RawJsonStatsExportableEvo[0])
            {
                evolutions[evo.curveBaseName] = evo;
            }
            var tagGroups = new Dictionary<string, RawJsonStatsExportableTags>(StringComparer.OrdinalIgnoreCase);
            foreach (RawJsonStatsExportableTags tags in statsData.ExportableTags ?? new RawJsonStatsExportableTags[0])
            {
                // Keyed by the group's name; a repeated name keeps the last row.
                tagGroups[tags.name] = tags;
            }

            // Dictionary.Add throws ArgumentException when two rows share an id, even if only the
            // case differs, so a repeated character id stops the whole load.
            foreach (RawJsonStatsExportableCharData row in statsData.ExportableCharData)
            {
                CharacterData characterData = ParseCharacter(row, curves, evolutions, tagGroups);
                _characters.Add(characterData.CharacterId, characterData);
            }

            // Unknown or unparsable variables are dropped inside ParseGlobalVariables, so the
            // global provider only receives recognised ones.
            _globalDataProvider = new JsonGlobalPrankDataProvider(ParseGlobalVariables(statsData.ExportableGlobalVariables));
            _skillDataProvider = new JsonSkillDataProvider(skillsFolder, jsonParser);
        }

        public IGlobalPrankDataProvider GetGlobalDataProvider()
        {
            return _globalDataProvider;
        }

        public IPrankSkillDataProvider GetSkillDataProvider()
        {
            return _skillDataProvider;
        }

        /// <summary>
        /// Each call wraps the stored CharacterData in a new provider. An id that was never loaded
        /// throws KeyNotFoundException, but an id that differs only in case still matches.
        /// </summary>
        public IPrankCharacterDataProvider GetCharacterDataProvider(string characterId)
        {
            return new JsonCharacterDataProvider(_characters[characterId], _skillDataProvider);
        }

        /// <summary>
        /// Fills a CharacterData from one row: five attributes, tags, nemesis tags, starting skills
        /// and skills per evolution. A name that points at no row on another sheet is not an error;
        /// that part is simply left as CharacterData starts it.
        /// </summary>
        private static CharacterData ParseCharacter(RawJsonStatsExportableCharData row, Dictionary<string, Curve> curves,
            Dictionary<string, RawJsonStatsExportableEvo> evolutions, Dictionary<string, RawJsonStatsExportableTags> tagGroups)
        {
            var characterData = new CharacterData
            {
                CharacterId = row.characterId,
                CharacterName = row.characterName
            };

            ParseAttribute(characterData, "health", row.health, row.levelCurveHealth, row.qualityCurveHealth, curves);
            ParseAttribute(characterData, "attack", row.attack, row.levelCurveAttack, row.qualityCurveAttack, curves);
            ParseAttribute(characterData, "defense", row.defense, row.levelCurveDefense, row.qualityCurveDefense, curves);
            ParseAttribute(characterData, "speed", row.speed, row.levelCurveSpeed, row.qualityCurveSpeed, curves);
            ParseAttribute(characterData, "critical", row.critical, row.levelCurveCritical, row.qualityCurveCritical, curves);

            // Every tag column of the group is a combat tag; the "Show" columns are also shown on
            // the stats screen.
            if (!string.IsNullOrEmpty(row.tags) && tagGroups.TryGetValue(row.tags, out RawJsonStatsExportableTags tagGroup))
            {
                // Walks the public fields of the tag row. Fields whose name starts with "tag" are
                // read as tags; any other field gives null and is skipped. A field whose name also
                // ends with "Show" puts its tag on both lists.
                foreach (FieldInfo field in typeof(RawJsonStatsExportableTags).GetFields())
                {
                    string tag = field.Name.StartsWith("tag") ? (string) field.GetValue(tagGroup) : null;
                    if (!IsValidCell(tag))
                    {
                        continue;
                    }

                    // Tags are trimmed, and blank or "none" cells were skipped above.
                    characterData.Tags.Add(tag.Trim());
                    if (field.Name.EndsWith("Show"))
                    {
                        characterData.StatsTags.Add(tag.Trim());
                    }
                }
            }

            // Nemesis is a comma list: " fire, none,,water" gives "fire" and "water".
            foreach (string nemesisTag in (row.nemesis ?? string.Empty).Split(','))
            {
                if (IsValidCell(nemesisTag))
                {
                    characterData.NemesisTags.Add(nemesisTag.Trim());
                }
            }

            if (!string.IsNullOrEmpty(row.evoProgression) && evolutions.TryGetValue(row.evoProgression, out RawJsonStatsExportableEvo evo))
            {
                // Adds the two starting skills and then the extra one, in that order, skipping
                // blank and "none" cells.
                foreach (string startingSkill in new[] { evo.startingSkill, evo.startingSkill2, evo.startingSkillExtra })
                {
                    if (IsValidCell(startingSkill))
                    {
                        characterData.StartingSkills.Add(startingSkill.Trim());
                    }
                }

                // "_NSkill" is unlocked at evolution N; the evolutions between keep an empty slot.
                for (int evolution = 2; evolution <= 40; evolution++)
                {
                    // Reads the evolution row's fields "_2Skill" to "_40Skill" by reflection.
                    string skillId = (string) typeof(RawJsonStatsExportableEvo).GetField("_" + evolution + "Skill").GetValue(evo);
                    if (!IsValidCell(skillId))
                    {
                        continue;
                    }

                    // Pads with null so that the list index equals the evolution. From an empty
                    // list, a skill only at evolution 5 gives six entries, with indexes 0 to 4
                    // null. Indexes 0 and 1 are never filled here.
                    while (characterData.SkillsUnlockedAtEvo.Count <= evolution)
                    {
                        characterData.SkillsUnlockedAtEvo.Add(null);
                    }
                    characterData.SkillsUnlockedAtEvo[evolution] = skillId.Trim();
                }
            }

            return characterData;
        }

        /// <summary>
        /// Sets one attribute's base value and curves. A value that is not a number, or a curve
        /// name missing from the curve sheet, leaves that part of the attribute as it was.
        /// </summary>
        private static void ParseAttribute(CharacterData characterData, string attributeName, string baseValue, string levelCurve, string qualityCurve, Dictionary<string, Curve> curves)
        {
            AttributeData attributeData = characterData.GetAttributeData(attributeName);
            // Uses the invariant culture, so "1.5" parses and "1,5" does not, whatever the
            // machine's locale.
            if (float.TryParse(baseValue, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                attributeData.BaseValue = value;
            }

            if (!string.IsNullOrEmpty(levelCurve) && curves.TryGetValue(levelCurve, out Curve curve))
            {
                attributeData.LevelCurve = curve;
            }

            if (!string.IsNullOrEmpty(qualityCurve) && curves.TryGetValue(qualityCurve, out curve))
            {
                attributeData.QualityCurve = curve;
            }
        }

        /// <summary>
        /// One curve per row, named by its first cell, with the value of column "_N" at level N;
        /// cells that are not numbers are left out.
        /// </summary>
        private static Dictionary<string, Curve> ParseCurves(RawJsonStatsExportableCurve[] rows)
        {
            var curves = new Dictionary<string, Curve>(StringComparer.OrdinalIgnoreCase);
            foreach (RawJsonStatsExportableCurve row in rows ?? new RawJsonStatsExportableCurve[0])
            {
                var curve = new Curve { Name = row.curveName };
                // Reads fields "_1" to "_100" by reflection; a curve with numbers at only some
                // levels gets points only at those levels.
                for (int level = 1; level <= 100; level++)
                {
                    string cell = (string) typeof(RawJsonStatsExportableCurve).GetField("_" + level).GetValue(row);
                    if (float.TryParse(cell, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                    {
                        curve.Add(level, value);
                    }
                }
                // A later row with the same name, ignoring case, replaces the earlier curve.
                curves[row.curveName] = curve;
            }

            return curves;
        }

        /// <summary>
        /// Spaces in a variable's name are dropped, so "Speed Multiplier" names SpeedMultiplier.
        /// Variables the battle does not know are skipped.
        /// </summary>
        private static Dictionary<EGlobalPrankVariable, CustomFloat> ParseGlobalVariables(RawJsonGlobalVariable[] rows)
        {
            var map = new Dictionary<EGlobalPrankVariable, CustomFloat>(GlobalPrankVariableEqualityComparer.Instance);
            foreach (RawJsonGlobalVariable row in rows ?? new RawJsonGlobalVariable[0])
            {
                string name = (row.variable ?? string.Empty).Replace(" ", string.Empty);
                // Enum.TryParse also accepts numeric strings, so IsDefined rejects a number that
                // names no member. Case is ignored in the name. The value must also parse as a
                // CustomFloat.
                if (Enum.TryParse(name, true, out EGlobalPrankVariable variable) && Enum.IsDefined(typeof(EGlobalPrankVariable), variable)
                    && CustomFloat.TryParse(row.value, out CustomFloat value))
                {
                    // A repeated variable keeps the last row's value.
                    map[variable] = value;
                }
                else
                {
                    // Skipped rows are only reported on the error stream, and loading goes on.
                    Console.Error.WriteLine($"[JsonPrankDataProvider] Skipping global variable '{row.variable}' = '{row.value}'");
                }
            }

            return map;
        }

        /// <summary>
        /// Empty cells, whitespace-only cells and "none" in any case, with or without surrounding
        /// spaces, all count as no value.
        /// </summary>
        private static bool IsValidCell(string cell)
        {
            return !string.IsNullOrWhiteSpace(cell) && !cell.Trim().Equals("none", StringComparison.OrdinalIgnoreCase);
        }
    }
}
