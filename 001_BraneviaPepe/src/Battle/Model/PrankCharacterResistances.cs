/*
 * Keeps a character's resistance values for two kinds of keys, status effect types and prank
 * effect resist types, each in its own dictionary built with the matching equality comparer. Any
 * lookup through either indexer returns a PercentStat, and the first lookup of a key creates one
 * at zero.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Model.Stat;
using Branevia.Pepe.Battle.Skills.Enumeration;

namespace Branevia.Pepe.Battle.Model {
  public class PrankCharacterResistances {
    private readonly PrankResistance<EStatusEffectType, StatusEffectTypeEqualityComparer> _statusEffectResistances;
    private readonly PrankResistance<EPrankEffectResist, PrankEffectResistEqualityComparer> _prankEffectResistances;

    public PrankCharacterResistances() {
      _statusEffectResistances = new PrankResistance<EStatusEffectType, StatusEffectTypeEqualityComparer>(StatusEffectTypeEqualityComparer.Instance);
      _prankEffectResistances = new PrankResistance<EPrankEffectResist, PrankEffectResistEqualityComparer>(PrankEffectResistEqualityComparer.Instance);
    }

    public PercentStat this[EStatusEffectType statusEffectType] => _statusEffectResistances[statusEffectType];

    public PercentStat this[EPrankEffectResist resistanceType] => _prankEffectResistances[resistanceType];

    private class PrankResistance<TType, TTypeEqualityComparer>
      where TTypeEqualityComparer : class, IEqualityComparer<TType> {
      private readonly Dictionary<TType, PercentStat> _resistance;

      public PrankResistance(TTypeEqualityComparer equalityComparer) {
        _resistance = new Dictionary<TType, PercentStat>(equalityComparer);
      }

      public PercentStat this[TType resistType] => GetResistStat(resistType);

      /// <summary>
      /// Reading has a side effect: a missing key gets a new 0f stat stored and returned, and later
      /// lookups return that same object, so bonuses applied to it stay attached to the character.
      /// </summary>
      private PercentStat GetResistStat(TType resistType) {
        if (!_resistance.TryGetValue(resistType, out PercentStat resist)) {
          resist = new PercentStat(0f);
          _resistance.Add(resistType, resist);
        }

        return resist;
      }
    }
  }
}
