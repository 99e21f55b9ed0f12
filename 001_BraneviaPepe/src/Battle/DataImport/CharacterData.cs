/*
 * Holds imported character definitions. AttributeData keeps a stat's base value together with its
 * level, quality and evolution curves. CharacterData keeps identity, tag lists, skill id lists and
 * one AttributeData per stat. Lookups by attribute name go through a cache, shared by every
 * instance, that maps names to stats and falls back to a fuzzy match. A missing stat entry is
 * created empty on demand.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Battle.DataImport
{
    public class AttributeData
    {
        public string Name;
        public float BaseValue;
        public Curve LevelCurve;
        public Curve QualityCurve;
        public Curve EvolutionCurve;

        public AttributeData()
        {

        }

        /// <summary>
        /// The multiplier arrays start at level (or quality) 1.
        /// </summary>
        public AttributeData(int baseValue, CustomFloat[] qualityMultiplier, CustomFloat[] levelMultiplier)
        {
            // EvolutionCurve and Name are left unset here; Name is filled in when CharacterData
            // stores the attribute.
            BaseValue = baseValue;
            QualityCurve = CreateCurve(qualityMultiplier);
            LevelCurve = CreateCurve(levelMultiplier);
        }

        private static Curve CreateCurve(CustomFloat[] valuesFromLevelOne)
        {
            var curve = new Curve();
            for (int i = 0; i < valuesFromLevelOne.Length; i++)
            {
                // Entry i becomes level i + 1, so {1.0, 1.2} sets levels 1 and 2; Curve.Add leaves
                // index 0 as a placeholder.
                curve.Add(i + 1, valuesFromLevelOne[i].ToFloat());
            }

            return curve;
        }
    }

    public class CharacterData
    {
        /// <summary>
        /// A static cache from attribute names to stats, shared by all instances and guarded by
        /// _stringToStatLock.
        /// </summary>
        private static readonly Dictionary<string, ECharacterStat> _stringToStat = new Dictionary<string, ECharacterStat>();
        private static readonly object _stringToStatLock = new object();

        public string CharacterId;
        public string CharacterName;

        public List<string> Tags = new List<string>();
        public List<string> StatsTags = new List<string>();
        public List<string> NemesisTags = new List<string>();
        
        public List<string> StartingSkills = new List<string>();
        public List<string> SkillsUnlockedAtEvo = new List<string>();
        
        public Dictionary<ECharacterStat, AttributeData> Attributes;

        public CharacterData()
        {
            this.Attributes = new Dictionary<ECharacterStat, AttributeData>();
        }

        /// <summary>
        /// AddRange and SetAttributeData dereference their arguments, so none of the arrays or
        /// attribute objects may be null.
        /// </summary>
        public CharacterData(string characterId, string characterName, string[] combatTags, string[] statsScreenTags,
            string[] nemesisTags, string[] startingSkillIds, string[] evoSkillIdUnlocks, AttributeData attack,
            AttributeData defense, AttributeData health, AttributeData speed, AttributeData critical)
            : this()
        {
            CharacterId = characterId;
            CharacterName = characterName;
            Tags.AddRange(combatTags);
            StatsTags.AddRange(statsScreenTags);
            NemesisTags.AddRange(nemesisTags);
            StartingSkills.AddRange(startingSkillIds);
            SkillsUnlockedAtEvo.AddRange(evoSkillIdUnlocks);
            SetAttributeData(ECharacterStat.Attack, attack);
            SetAttributeData(ECharacterStat.Defense, defense);
            SetAttributeData(ECharacterStat.MaxHealth, health);
            SetAttributeData(ECharacterStat.Speed, speed);
            SetAttributeData(ECharacterStat.CriticalChance, critical);
        }

        private void SetAttributeData(ECharacterStat characterStat, AttributeData data)
        {
            // The caller's object is stored as is, and its Name is overwritten with the stat's
            // enum name.
            data.Name = characterStat.ToString();
            this.Attributes[characterStat] = data;
        }

        public AttributeData GetAttributeData(string attributeName)
        {
            lock (_stringToStatLock)
            {
                // First an exact lookup in the cache, using the dictionary's default
                // case-sensitive string comparison.
                if (!_stringToStat.TryGetValue(attributeName, out ECharacterStat stat))
                {
                    // fallback search
                    string search = attributeName.ToLowerInvariant();
                    // The fallback matches ignoring case when either string contains the other,
                    // and the first enum value in declaration order wins. An empty name is
                    // contained in every value, so it matches the first one.
                    foreach (ECharacterStat value in System.Enum.GetValues(typeof(ECharacterStat)))
                    {
                        string lower = value.ToString().ToLowerInvariant();
                        if (search.Contains(lower) || lower.Contains(search))
                        {
                            stat = value;
                            break;
                        }
                    }

                    // A result of None returns null and is not cached, so the same name is
                    // searched again on the next call.
                    if (stat == ECharacterStat.None)
                    {
                        return null;
                    }

                    // The name is cached as the caller spelled it, so later calls with that exact
                    // string skip the search.
                    _stringToStat.Add(attributeName, stat);
                }

                // Passing the name means that an entry created here keeps the caller's spelling
                // rather than the enum name.
                return this.GetAttributeData(stat, attributeName);
            }
        }

        public AttributeData GetAttributeData(ECharacterStat characterStat, string defaultName = null)
        {
            // A missing stat gets an empty entry that is added to Attributes, so this never
            // returns null but can change the dictionary.
            if (!this.Attributes.TryGetValue(characterStat, out AttributeData data))
            {
                if (string.IsNullOrEmpty(defaultName))
                {
                    defaultName = characterStat.ToString();
                }
                data = new AttributeData { Name = defaultName };
                this.Attributes.Add(characterStat, data);
            }
            return data;
        }
    }
}
