/*
 * Stores per-level attribute bonuses for a character evolution item. The constructor splits the
 * transport evolution table, keyed by evolution level and then by attribute, into four
 * level-to-value dictionaries, one per attribute. GetBonus dispatches on the attribute to the
 * matching getter, and each getter returns the stored value, or 0 for a level with no entry.
 */
using System;
using System.Collections.Generic;
using Pepe.Client.Services.Transport.Data.Game.Item.Character;
using Pepe.Client.Services.Transport.Data.Game.Item.Character.Evolution;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GICharacterEvolution : GIBaseItem
    {
        private readonly Dictionary<int, int> _attackValues;
        private readonly Dictionary<int, int> _defenseValues;
        private readonly Dictionary<int, int> _criticalValues;
        private readonly Dictionary<int, int> _comebackValues;

        public GICharacterEvolution(TCharacterEvolution characterEvolution)
            : base(characterEvolution.Id, string.Empty, -1, null)
        {
            Id = characterEvolution.Id;

            _attackValues = new Dictionary<int, int>();
            _defenseValues = new Dictionary<int, int>();
            _comebackValues = new Dictionary<int, int>();
            _criticalValues = new Dictionary<int, int>();

            // An attribute outside the four handled types throws ArgumentOutOfRangeException, and
            // the same attribute seen twice for one level throws from Dictionary.Add, so a bad
            // table fails construction instead of loading partly.
            foreach (var levelEntry in characterEvolution.EvolutionTable)
            {
                foreach (var attributeEntry in levelEntry.Value)
                {
                    switch (attributeEntry.Key)
                    {
                        case TECharacterAttributeType.Attack:
                            _attackValues.Add(levelEntry.Key, attributeEntry.Value);
                            break;
                        case TECharacterAttributeType.Defense:
                            _defenseValues.Add(levelEntry.Key, attributeEntry.Value);
                            break;
                        case TECharacterAttributeType.Comeback:
                            _comebackValues.Add(levelEntry.Key, attributeEntry.Value);
                            break;
                        case TECharacterAttributeType.Critical:
                            _criticalValues.Add(levelEntry.Key, attributeEntry.Value);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }

        public override GameItemType Type
        {
            get { return GameItemType.CharacterEvolution; }
        }

        /// <summary>
        /// Example: a table entry for level 2 with Attack 5 makes GetBonus(Attack, 2) return 5,
        /// while GetBonus(Defense, 2) and GetBonus(Attack, 3) return 0.
        /// </summary>
        public int GetBonus(TECharacterAttributeType attributeType, int evolutionLevel)
        {
            switch (attributeType)
            {
                case TECharacterAttributeType.Attack:
                    return GetAttackBonus(evolutionLevel);
                case TECharacterAttributeType.Defense:
                    return GetDefenseBonus(evolutionLevel);
                case TECharacterAttributeType.Comeback:
                    return GetComebackBonus(evolutionLevel);
                case TECharacterAttributeType.Critical:
                    return GetCriticalBonus(evolutionLevel);
                default:
                    throw new ArgumentOutOfRangeException("attributeType", attributeType, null);
            }
        }

        /// <summary>
        /// Missing levels return 0 rather than throwing, so callers can ask for any level,
        /// including ones below the first or above the last listed.
        /// </summary>
        public int GetAttackBonus(int evolutionLevel)
        {
            if (!_attackValues.ContainsKey(evolutionLevel))
            {
                return 0;
            }
            return _attackValues[evolutionLevel];
        }

        public int GetDefenseBonus(int evolutionLevel)
        {
            if (!_defenseValues.ContainsKey(evolutionLevel))
            {
                return 0;
            }
            return _defenseValues[evolutionLevel];
        }

        public int GetCriticalBonus(int evolutionLevel)
        {
            if (!_criticalValues.ContainsKey(evolutionLevel))
            {
                return 0;
            }
            return _criticalValues[evolutionLevel];
        }

        public int GetComebackBonus(int evolutionLevel)
        {
            if (!_comebackValues.ContainsKey(evolutionLevel))
            {
                return 0;
            }
            return _comebackValues[evolutionLevel];
        }
    }
}
