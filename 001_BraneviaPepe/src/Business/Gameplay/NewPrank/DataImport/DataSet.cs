/*
 * Data containers used while importing character data. Curve stores one float per level,
 * AttributeData combines a base value with level, quality and evolution curves, and CharacterData
 * keys attributes by ECharacterStat and creates each one on first lookup. A lookup by name matches
 * the string to a stat by case-insensitive substring and caches the result in a static map shared
 * by every CharacterData.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;


namespace Branevia.Pepe.Business.Gameplay.NewPrank.DataImport
{
    internal class Curve
    {
        public string Name;
        public List<float> Values = new List<float>();

        public Curve() { }

        public float Evaluate(int level)
        {
            // Index 0 acts as a placeholder, so level 1 reads Values[1]. Levels below 1 clamp to
            // level 1, and levels past the end return the last value. With [0, 5, 7], Evaluate(0)
            // returns 5, Evaluate(2) returns 7 and Evaluate(9) returns 7.
            if (Values.Count < 2)
            {
                return 0.0f;
            }
            if (level < 1)
            {
                return Values[1];
            }
            if (level >= Values.Count)
            {
                return Values[Values.Count - 1];
            }
            return Values[level];
        }

        private void ExpandTo(int level)
        {
            // Pads with copies of the last value, or 0 when empty, until index level exists, so
            // Count becomes level + 1.
            while (Values.Count <= level)
            {
                if (Values.Count == 0)
                {
                    Values.Add(0.0f);
                }
                else
                {
                    Values.Add(Values[Values.Count - 1]);
                }
            }
        }

        public void Add(int level, float value)
        {
            // Pads to Count == level and then appends, so the value lands at index level only when
            // the list is shorter than that. Starting empty, Add(3, 2) gives [0, 0, 0, 2], so
            // levels must be added in increasing order.
            ExpandTo(level - 1);
            Values.Add(value);
        }

        public void AddOrIncrement(int level, float value)
        {
            // Padding copies the previous level's value, so a new level starts from it. [0, 5]
            // with AddOrIncrement(3, 1) becomes [0, 5, 5, 6].
            ExpandTo(level);
            Values[level] += value;
        }
    }

    internal class AttributeData
    {
        public string Name;
        public float BaseValue;
        public Curve LevelCurve;
        public Curve QualityCurve;
        public Curve EvolutionCurve;

        public AttributeData() { }
    }

    internal class CharacterData
    {
        public string CharacterId;
        public string CharacterName;

        public IList<string> Tags = new List<string>();
        public IList<string> StartingSkills = new List<string>();
        public IList<string> SkillsUnlockedAtEvo = new List<string>();

        public Dictionary<ECharacterStat, AttributeData> Attributes = new Dictionary<ECharacterStat, AttributeData>();

        private static readonly Dictionary<string, ECharacterStat> _stringToStat = new Dictionary<string, ECharacterStat>();

        public CharacterData() { }

        public AttributeData GetAttributeData(string attributeName)
        {
            ECharacterStat stat;
            if (!_stringToStat.TryGetValue(attributeName, out stat))
            {
                string lowerAttributeName = attributeName.ToLowerInvariant();
                foreach (ECharacterStat eCharacterStat in System.Enum.GetValues(typeof(ECharacterStat)))
                {
                    string lowerEnumName = eCharacterStat.ToString().ToLowerInvariant();
                    // Matches a substring in either direction, and the first enum value in
                    // declaration order wins.
                    if (lowerAttributeName.Contains(lowerEnumName) || lowerEnumName.Contains(lowerAttributeName))
                    {
                        stat = eCharacterStat;
                        break;
                    }
                }

                // The enum's zero value counts as no match, so such names return null, are not
                // cached and are scanned again on each call.
                if (stat == default(ECharacterStat))
                {
                    return null;
                }
                _stringToStat.Add(attributeName, stat);
            }
            return GetAttributeData(stat, attributeName);
        }

        public AttributeData GetAttributeData(ECharacterStat characterStat, string defaultName = null)
        {
            AttributeData data;
            // A missing attribute is created and stored, so this overload never returns null. The
            // name is used only when the attribute is created.
            if (!Attributes.TryGetValue(characterStat, out data))
            {
                if (string.IsNullOrEmpty(defaultName))
                {
                    defaultName = characterStat.ToString();
                }
                data = new AttributeData { Name = defaultName };
                Attributes.Add(characterStat, data);
            }
            return data;
        }
    }

}
