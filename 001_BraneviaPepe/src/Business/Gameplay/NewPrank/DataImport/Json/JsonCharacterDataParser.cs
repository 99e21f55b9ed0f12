/*
 * Turns a JSON workbook of named sheets into per-character stat data and a table of global tuning
 * values. The constructor walks the top-level sheets once and sorts each by a substring of its
 * name. Curve, evolution and tag sheets fill temporary lookup tables, the global sheet fills
 * GlobalData, and the character sheet is only remembered. Character rows are parsed after all
 * sheets are read, first for base values, skills and tags and then for curve links into those
 * tables, so their sheet may appear anywhere in the JSON. Each resulting CharacterData is indexed
 * both by name and by id.
 */
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using Branevia.Util;
using Cymetec_SimpleJSON;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.DataImport.Json
{
	/// <summary>
	/// All work happens in the constructor, and the three dictionaries are the only state left once
	/// it returns.
	/// </summary>
	internal class JsonCharacterDataParser
	{
		public JsonCharacterDataParser(string json)
		{
			CharacterDataByName = new Dictionary<string, CharacterData>();
			CharacterDataById = new Dictionary<string, CharacterData>();
			GlobalData = new Dictionary<EGlobalPrankVariable, float>();

			// Lookup tables shared by the sheet parsers and read back when character rows are
			// linked. Common curve keys are lowercased row names, while evo curve keys take the
			// form target:stat.
			Dictionary<string, Curve> commonCurves = new Dictionary<string, Curve>();
			Dictionary<string, Curve> evoCurves = new Dictionary<string, Curve>();
			ListDictionary<string, string> startingSkills = new ListDictionary<string, string>();
			ListDictionary<string, string> evoSkills = new ListDictionary<string, string>();
			ListDictionary<string, string> tagGroups = new ListDictionary<string, string>();
			JSONArray characterSheetNodes = null;

			JSONNode rootNode = JSON.Parse(json);
			foreach (var child in rootNode.AsObject)
			{
				var sheetName = child.Key;
				// The tests run in this order and the first hit wins. A sheet named "EvoCurves"
				// contains "curves", so it is parsed as common curves, not evolution. A sheet
				// matching none of the tests is ignored, and if several names contain "char", only
				// the last one's rows are kept.
				if (sheetName.ToLower().Contains("char"))
				{
					characterSheetNodes = child.Value.AsArray;
				}
				else if (sheetName.ToLower().Contains("curves"))
				{
					ParseCurves(child, commonCurves);
				}
				else if (sheetName.ToLower().Contains("evo"))
				{
					ParseEvo(child, evoCurves, evoSkills, startingSkills);
				}
				else if (sheetName.ToLower().Contains("global"))
				{
					ParseGlobalVariables(child.Value);
				}
				else if (sheetName.ToLower().Contains("tags"))
				{
					ParseTags(child, tagGroups);
				}
			}

			// Character rows are parsed last because they look up the curves, evo skills and tag
			// groups filled above. With no character sheet, both character dictionaries stay
			// empty.
			if (characterSheetNodes != null)
			{
				foreach (var item in characterSheetNodes)
				{
					CharacterData charData = new CharacterData();
					// Base data must come first: it creates the StartingSkills list that the curve
					// pass appends to and sets the attributes the curves attach to.
					ParseBaseCharacterData(item, charData, tagGroups);
					ParseCharacterCurves(item, charData, evoCurves, commonCurves, evoSkills, startingSkills);
					// Dictionary.Add throws on a repeated key, so two rows with the same name or
					// the same id abort the whole parse.
					CharacterDataByName.Add(charData.CharacterName, charData);
					CharacterDataById.Add(charData.CharacterId, charData);
				}
			}
		}

		public Dictionary<string, CharacterData> CharacterDataByName { get; private set; }
		public Dictionary<string, CharacterData> CharacterDataById { get; private set; }
		public Dictionary<EGlobalPrankVariable, float> GlobalData { get; private set; }

		/// <summary>
		/// Each row of the tags sheet is one group, named by its lowercased first cell. Every
		/// column whose key starts with "tag" (case-sensitive) adds its text to the list Get
		/// returns for that group. Empty cells and cells reading "none" in any case or padding are
		/// skipped.
		/// </summary>
		private void ParseTags(KeyValuePair<string, JSONNode> child, ListDictionary<string, string> tagGroups)
		{
			var nodes = child.Value.AsArray;
			foreach (var item in nodes)
			{
				var target = item[0].Value.ToLowerInvariant();
				var tagList = tagGroups.Get(target);
				foreach (var subItem in item.AsObject)
				{
					if (subItem.Key.StartsWith("tag"))
					{
						string tag = (string)subItem.Value;
						if (string.IsNullOrEmpty(tag) || tag.Trim().ToLowerInvariant() == "none")
						{
							continue;
						}

						tagList.Add((string)subItem.Value);
					}
				}
			}
		}

		/// <summary>
		/// Second pass over a character row that reads only columns whose key contains "evo" or
		/// "curve", using the lowercased cell text as the name to look up. A key with both markers,
		/// such as "EvoCurve", takes the evo branch because it is tested first.
		/// </summary>
		private static void ParseCharacterCurves(JSONNode item, CharacterData charData, Dictionary<string, Curve> evoCurves, Dictionary<string, Curve> commonCurves, ListDictionary<string, string> evoSkills, ListDictionary<string, string> evoStartingSkills)
		{
			foreach (var child in item.AsObject)
			{
				var curveName = child.Value.Value.ToLowerInvariant();
				if (child.Key.ToLowerInvariant().Contains("evo"))
				{
					// "starting points per evo level" sheet
					var matchingCurves = evoCurves.Where(curveData => curveData.Key.StartsWith(curveName + ":", System.StringComparison.OrdinalIgnoreCase)).ToList();
					foreach (var curveData in matchingCurves)
					{
						// ParseEvo builds these keys as target:stat. For a cell "Knight", the keys
						// "knight:hp" and "knight:dmg" match, and tokens[1] yields "hp" and then
						// "dmg".
						string[] tokens = curveData.Key.Split(':');
						var statName = tokens[1];
						//for other stats besides the actual stats - HP, DMG, DEF, SPE and MOV. Used in the starting points sheet
						foreach (var attributeData in charData.Attributes)
						{
							// An attribute matches when its Name equals the stat token or appears
							// inside it. Every matching attribute, not just the first, receives
							// the same evolution curve.
							if (attributeData.Value.Name.Equals(statName) || statName.Contains(attributeData.Value.Name))
							{
								attributeData.Value.EvolutionCurve = curveData.Value;
							}
						}
					}

					// skills from evolution sheet
					charData.SkillsUnlockedAtEvo = evoSkills.Get(curveName);
					// SkillsUnlockedAtEvo is replaced outright, while starting skills from the evo
					// sheet are appended after those read from the row's own columns.
					foreach (var startingSkill in evoStartingSkills.Get(curveName))
					{
						charData.StartingSkills.Add(startingSkill);
					}
				}
				else if (child.Key.ToLowerInvariant().Contains("curve"))
				{
					// "PrankCharacters" sheet - Level / Quality curve parsing

					Curve commonCurve;
					if (!commonCurves.TryGetValue(curveName, out commonCurve)) // Try to find the desired curve on the common curves table
						continue;	// no curve found for the desired name ... continue parsing next attribute

					// Strips the markers from the column key to leave the stat part, so
					// "HpLevelCurve" becomes "hp" and "DefenseQualityCurve" becomes "defense".
					string key = child.Key.ToLowerInvariant().Replace("curve", string.Empty).Replace("level", string.Empty).Replace("quality", string.Empty);
					AttributeData attributeData = null;

					foreach (var attribute in charData.Attributes)	// iterate the list of known attributeData ("Hp", "Attack", "Defense", etc.)
					{
						if (attribute.Value.Name.Contains(key) || key.Contains(attribute.Value.Name))  // Try to associate the curve being currently read ('key') to the attributeData being iterated
						{
							attributeData = attribute.Value;
							// The first attribute in iteration order whose name overlaps the key
							// wins.
							break;
						}
					}

					if (attributeData == null)    // There's no known attributeData for the current key
						continue;

					// A key with neither "level" nor "quality" finds its attribute but assigns
					// nothing.
					if (child.Key.ToLowerInvariant().Contains("level"))
					{
						attributeData.LevelCurve = commonCurve;
					}
					else if (child.Key.ToLowerInvariant().Contains("quality"))
					{
						attributeData.QualityCurve = commonCurve;
					}
				}
			}
		}

		/// <summary>
		/// First pass over a character row, with the branches tested in order. Id and name columns
		/// need "char" plus "id" or "name" in the key. Any column no branch claims is treated as a
		/// stat whose lowercased key must be known to GetAttributeData.
		/// </summary>
		private void ParseBaseCharacterData(JSONNode item, CharacterData charData, ListDictionary<string, string> tagGroups)
		{
			if (charData.StartingSkills == null)
			{
				charData.StartingSkills = new List<string>();
			}

			foreach (var child in item.AsObject)
			{
				if (child.Key.ToLowerInvariant().Contains("char") && child.Key.ToLowerInvariant().Contains("id"))
				{
					charData.CharacterId = (string)child.Value;
				}
				else if (child.Key.ToLowerInvariant().Contains("char") && child.Key.ToLowerInvariant().Contains("name"))
				{
					charData.CharacterName = (string)child.Value;
				}
				else if (child.Key.ToLowerInvariant().Contains("local") && child.Key.ToLowerInvariant().Contains("name"))
				{
					//	!!!	Intentionally empty. We don't use this for anything at the moment.
					// We're just avoiding falling into the default Stats parsing below, skipping the cell.
				}
				else if (child.Key.ToLowerInvariant().Contains("curve") || child.Key.ToLowerInvariant().Contains("evo"))
				{
					// !!! Intentionally empty. Avoid falling into default Stats below.
				}
				else if (child.Key.ToLowerInvariant().Contains("starting") && child.Key.ToLowerInvariant().Contains("skill"))
				{
					// Several starting-skill columns each append, in column order.
					charData.StartingSkills.Add((string)child.Value);
				}
				else if (child.Key.ToLowerInvariant().Contains("tags"))
				{
					// Tags is assigned only when the row has a tags column; the group name is
					// lowercased here to match the keys stored by ParseTags.
					charData.Tags = tagGroups.Get(child.Value.Value.ToLowerInvariant());
				}
				else
				{
					// Columns with no matching attribute are dropped. When the cell does not parse
					// as a float, TryParse still writes 0 into BaseValue.
					string attributeName = child.Key.ToLowerInvariant();
					AttributeData attributeData = charData.GetAttributeData(attributeName);

					if (attributeData != null)
						ParseFloat((string)child.Value, out attributeData.BaseValue);
				}
			}
		}

		/// <summary>
		/// Reads the evolution sheet, one row per target named by its first cell. A "_NStat" column
		/// names an attribute, and its sibling "_NIncrease" gives the bonus at evolution step N,
		/// recorded in a curve keyed target:attribute. Skill columns go either to the target's
		/// starting skills or, for "_NSkill" keys, to slot N of its unlock list.
		/// </summary>
		private void ParseEvo(KeyValuePair<string, JSONNode> child, Dictionary<string, Curve> evoCurves, ListDictionary<string, string> evoSkills, ListDictionary<string, string> startingSkills)
		{
			var nodes = child.Value.AsArray;
			foreach (var item in nodes)
			{
				var target = item[0].Value.ToLowerInvariant();

				var projSkills = evoSkills.Get(target);
				var startSkills = startingSkills.Get(target);

				foreach (var subItem in item.AsObject)
				{
					if (subItem.Key.StartsWith("_") && subItem.Key.ToLowerInvariant().Contains("stat"))
					{
						int starStep;
						if (ParseInt(subItem.Key, out starStep))
						{
							var attribute = (string)subItem.Value;
							var attributeValueIncrease = item.AsObject["_" + starStep + "Increase"].AsFloat;
							// For example, target "knight" with cell "HP" and "_3Increase" 5
							// yields key "knight:hp" and records 5 at step 3. The curve is created
							// on first use, so later steps of the same stat join it.
							var curveKey = (target + ":" + attribute).ToLowerInvariant();
							Curve attributeCurve;
							if (!evoCurves.TryGetValue(curveKey, out attributeCurve))
							{
								attributeCurve = new Curve { Name = curveKey };
								evoCurves.Add(curveKey, attributeCurve);
							}
							attributeCurve.AddOrIncrement(starStep, attributeValueIncrease);
						}
					}
					else if (subItem.Key.ToLowerInvariant().Contains("skill"))
					{
						var skillName = (string)subItem.Value;
						// A "none" cell, ignoring case and padding, is turned into null and
						// skipped below.
						if (!string.IsNullOrEmpty(skillName) && skillName.Trim().Equals("none", System.StringComparison.OrdinalIgnoreCase))
						{
							skillName = null;
						}

						if (!string.IsNullOrEmpty(skillName))
						{
							if (subItem.Key.ToLowerInvariant().Contains("starting"))
							{
								startSkills.Add(skillName);
							}
							else
							{
								int skillEvo;
								if (subItem.Key.StartsWith("_") && ParseInt(subItem.Key, out skillEvo))
								{
									// add null values to array until we the skill index can be added
									while (projSkills.Count <= skillEvo)
									{
										projSkills.Add(null);
									}

									// With "_2Skill" = "Jump" on an empty list, the list grows to
									// [null, null, "Jump"]. The null gaps are later filtered by
									// IsValidSkillId in the character provider, and a later column
									// with the same index overwrites the slot.
									projSkills[skillEvo] = skillName;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Each row becomes one common curve named by its lowercased first cell, with a point for
		/// every "_N" column whose value parses as a float. Unparseable cells leave a gap, and two
		/// rows with the same name make Add throw.
		/// </summary>
		private void ParseCurves(KeyValuePair<string, JSONNode> child, Dictionary<string, Curve> commonCurves)
		{
			var nodes = child.Value.AsArray;
			foreach (var item in nodes)
			{
				var curve = new Curve();
				curve.Name = item[0].Value.ToLowerInvariant();
				foreach (var subItem in item.AsObject)
				{
					int index;
					if (subItem.Key.StartsWith("_") && ParseInt(subItem.Key, out index))
					{
						string value = subItem.Value.Value;
						float xpPercent;
						if (ParseFloat(value, out xpPercent))
						{
							curve.Add(index, xpPercent);
						}
					}
				}
				commonCurves.Add(curve.Name, curve);
			}
		}

		private void ParseGlobalVariables(JSONNode globalVariableSheet)
		{
			// remove blank spaces from global variable names to make sure they match the Enum
			foreach (var child in globalVariableSheet.Childs)
			{
				var globalVariableName = child["variable"].Value.Replace (" ", string.Empty);
				
				try
				{
					// Enum.Parse matches case-sensitively and also accepts numeric text such as
					// "7", returning that value even when no member has it, so IsDefined keeps
					// only real members. A later row for the same variable overwrites the earlier
					// value.
					EGlobalPrankVariable globalVariable = (EGlobalPrankVariable)System.Enum.Parse(typeof(EGlobalPrankVariable), globalVariableName);

					if (System.Enum.IsDefined(typeof(EGlobalPrankVariable), globalVariable))
					{
						GlobalData[globalVariable] = child["value"].AsFloat;
					}
				}
				catch (System.ArgumentNullException)
				{
					DebugLog.Message("'variableName' taken from Global Variables sheet is null", ELogCategory.Prank);
				}
				catch (System.ArgumentException)
				{
					DebugLog.MessageFormat(ELogCategory.Uncategorized, "{0} is not a named constant in the EGlobalCharacterVariable enum.", globalVariableName);
				}
				catch (System.OverflowException)
				{
					DebugLog.Message("Variable name conversion caused an Int32 overflow.", ELogCategory.Uncategorized);
				}
			}
		}

		private bool ParseFloat(string str, out float result)
		{
			// NumberStyles.Any with the invariant culture accepts signs, exponents and thousands
			// separators, so "1,250.5" parses to 1250.5 whatever the device locale.
			return float.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
		}

		private bool ParseInt(string str, out int result)
		{
			// Only the first digit run counts: "_12Stat" gives 12, "Skill" returns false with 0,
			// and a run too large for int makes TryParse fail.
			string tempString = Regex.Match(str, @"\d+").Value;
			if (string.IsNullOrEmpty(tempString))
			{
				result = 0;
				return false;
			}

			return int.TryParse(tempString, out result);
		}
	}
}
