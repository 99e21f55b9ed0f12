/*
 * Turns a comma-separated list of status effect names into a deduplicated array of
 * EStatusEffectType values. Parse splits the text, trims each piece and hands it to one shared
 * nested parser. That parser's dictionary maps each name either to a single type or, for the "Any
 * ..." names, to the array of a whole status effect set. Results from every piece are merged in a
 * hash set, so a type named twice, or covered by both a single name and a group, appears once. The
 * throwErrors flag decides whether a bad piece or an empty result raises ArgumentException or is
 * passed over.
 */
namespace Branevia.Pepe.Battle.DataImport.Parsers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Branevia.Pepe.Battle.Skills.Enumeration;

    public class NewPrankEffectStatusTypeParser
    {
        /// <summary>
        /// One static instance serves every NewPrankEffectStatusTypeParser, so the name table
        /// behind it is shared rather than held per object.
        /// </summary>
        private static readonly EStatusEffectTypeParser _parser = new EStatusEffectTypeParser();

        public NewPrankEffectStatusTypeParser()
        {
        }

        /// <summary>
        /// Returns the union of the types named in the list. With throwErrors true, the first piece
        /// whose lookup raises ArgumentException aborts the call, and so does a list that yields
        /// nothing. With false, those pieces are skipped and an empty array may come back. A null
        /// list is split outside any try block, so it throws NullReferenceException whatever
        /// throwErrors says.
        /// </summary>
        public EStatusEffectType[] Parse(string statusEffectTypeList, bool throwErrors = true)
        {
            // The supplied comparer decides what counts as a duplicate; merging group arrays with
            // single names relies on this set to collapse repeats.
            HashSet<EStatusEffectType> statusEffectTypeHashSet =
                new HashSet<EStatusEffectType>(StatusEffectTypeEqualityComparer.Instance);
            // Splitting on commas alone means a name can never contain a comma. An empty list
            // gives one empty piece rather than none, and "Stun," gives a trailing empty piece
            // that still goes through the lookup.
            string[] statusEffectTypeStrings = statusEffectTypeList.Split(',');

            for (int i = 0; i < statusEffectTypeStrings.Length; ++i)
            {
                // Trim drops only outer whitespace, so " Sure Counter" can match its key, but
                // "Sure  Counter" with two inner spaces cannot.
                string statusEffectTypeString = statusEffectTypeStrings[i].Trim();

                try
                {
                    // One piece may expand to several types; for example, "Any Negative" yields
                    // the whole array built from the negative status effect set.
                    EStatusEffectType[] statusEffectTypes = _parser.Parse(statusEffectTypeString);

                    for (int j = 0; j < statusEffectTypes.Length; ++j)
                    {
                        // Adding a type already present leaves the set unchanged, so overlapping
                        // groups such as "Any Status Effect, Any Positive" add nothing twice.
                        statusEffectTypeHashSet.Add(statusEffectTypes[j]);
                    }
                }
                catch (ArgumentException)
                {
                    // Only ArgumentException is caught, so any other exception from the lookup
                    // propagates regardless of the flag. The bare throw keeps the original stack
                    // trace.
                    if (throwErrors)
                    {
                        throw;
                    }
                }
            }

            // Example: "Stun, Stun" adds Stun once, the count is 1 and the check passes. With
            // throwErrors false, a list whose every piece failed leaves the count at 0, and the
            // method returns an empty array instead of throwing.
            if (statusEffectTypeHashSet.Count <= 0)
            {
                if (throwErrors)
                {
                    throw new ArgumentException("No status effects parsed from string \"" +
                        statusEffectTypeList + "\"");
                }
            }

            // ToArray copies the elements into a new array, so clearing the set on the next step
            // leaves the returned values intact.
            EStatusEffectType[] parsedStatusEffectTypes = statusEffectTypeHashSet.ToArray();

            statusEffectTypeHashSet.Clear();

            return parsedStatusEffectTypes;
        }

        /// <summary>
        /// Supplies the name table to SimpleDictionaryParser through CreateParseDictionary. Every
        /// value is an array, so single names and group names share one shape, and the outer loop
        /// can treat them alike.
        /// </summary>
        private class EStatusEffectTypeParser : SimpleDictionaryParser<EStatusEffectType[]>
        {
            public EStatusEffectTypeParser()
            {
            }

            /// <summary>
            /// Builds a fresh dictionary on each call. Keys compare with OrdinalIgnoreCase, so
            /// "stun" and "STUN" find the same entry as "Stun".
            /// </summary>
            protected override Dictionary<string, EStatusEffectType[]> CreateParseDictionary()
            {
                // The 31 keys are distinct even ignoring case; a repeated key in this collection
                // initializer would make Add throw ArgumentException while the table is built. The
                // "Any ..." entries call GetStatusEffectTypes at that moment, so each group's
                // array is taken once per dictionary, not on every parse.
                Dictionary<string, EStatusEffectType[]> parseDictionary =
                    new Dictionary<string, EStatusEffectType[]>(StringComparer.OrdinalIgnoreCase)
                    {
                        {
                            "Taunt", new EStatusEffectType[]
                            {
                                EStatusEffectType.Taunt
                            }
                        },
                        {
                            "Hidden", new EStatusEffectType[]
                            {
                                EStatusEffectType.Hidden
                            }
                        },
                        {
                            "Sure Counter", new EStatusEffectType[]
                            {
                                EStatusEffectType.SureCounter
                            }
                        },
                        {
                            "Sure Critical", new EStatusEffectType[]
                            {
                                EStatusEffectType.SureCritical
                            }
                        },
                        {
                            "Sure Dodge", new EStatusEffectType[]
                            {
                                EStatusEffectType.SureDodge
                            }
                        },
                        {
                            "Heal Over Time", new EStatusEffectType[]
                            {
                                EStatusEffectType.HealOverTime
                            }
                        },
                        {
                            "Attack Up", new EStatusEffectType[]
                            {
                                EStatusEffectType.AttackUp
                            }
                        },
                        {
                            "Defense Up", new EStatusEffectType[]
                            {
                                EStatusEffectType.DefenseUp
                            }
                        },
                        {
                            "Speed Up", new EStatusEffectType[]
                            {
                                EStatusEffectType.SpeedUp
                            }
                        },
                        {
                            "Counter Chance Up", new EStatusEffectType[]
                            {
                                EStatusEffectType.CounterChanceUp
                            }
                        },
                        {
                            "Critical Chance Up", new EStatusEffectType[]
                            {
                                EStatusEffectType.CriticalChanceUp
                            }
                        },
                        {
                            "Dodge Chance Up", new EStatusEffectType[]
                            {
                                EStatusEffectType.DodgeChanceUp
                            }
                        },
                        {
                            "Stun", new EStatusEffectType[]
                            {
                                EStatusEffectType.Stun
                            }
                        },
                        {
                            "Deny Counter", new EStatusEffectType[]
                            {
                                EStatusEffectType.DenyCounter
                            }
                        },
                        {
                            "Deny Critical", new EStatusEffectType[]
                            {
                                EStatusEffectType.DenyCritical
                            }
                        },
                        {
                            "Deny Dodge", new EStatusEffectType[]
                            {
                                EStatusEffectType.DenyDodge
                            }
                        },
                        {
                            "Silence", new EStatusEffectType[]
                            {
                                EStatusEffectType.Silence
                            }
                        },
                        {
                            "Damage Over Time", new EStatusEffectType[]
                            {
                                EStatusEffectType.DamageOverTime
                            }
                        },
                        {
                            "Attack Down", new EStatusEffectType[]
                            {
                                EStatusEffectType.AttackDown
                            }
                        },
                        {
                            "Defense Down", new EStatusEffectType[]
                            {
                                EStatusEffectType.DefenseDown
                            }
                        },
                        {
                            "Speed Down", new EStatusEffectType[]
                            {
                                EStatusEffectType.SpeedDown
                            }
                        },
                        {
                            "Counter Chance Down", new EStatusEffectType[]
                            {
                                EStatusEffectType.CounterChanceDown
                            }
                        },
                        {
                            "Critical Chance Down", new EStatusEffectType[]
                            {
                                EStatusEffectType.CriticalChanceDown
                            }
                        },
                        {
                            "Dodge Chance Down", new EStatusEffectType[]
                            {
                                EStatusEffectType.DodgeChanceDown
                            }
                        },
                        {
                            "Any Status Effect", EStatusEffectSetExtensionMethods.GetStatusEffectTypes(
                                EStatusEffectSet.AllStatusEffects)
                        },
                        {
                            "Any Positive", EStatusEffectSetExtensionMethods.GetStatusEffectTypes(
                                EStatusEffectSet.PositiveStatusEffects)
                        },
                        {
                            "Any Negative", EStatusEffectSetExtensionMethods.GetStatusEffectTypes(
                                EStatusEffectSet.NegativeStatusEffects)
                        },
                        {
                            "Any Stat Up", EStatusEffectSetExtensionMethods.GetStatusEffectTypes(
                                EStatusEffectSet.StatUpStatusEffects)
                        },
                        {
                            "Any Special Stat Up", EStatusEffectSetExtensionMethods.GetStatusEffectTypes(
                                EStatusEffectSet.SpecialStatUpStatusEffects)
                        },
                        {
                            "Any Stat Down", EStatusEffectSetExtensionMethods.GetStatusEffectTypes(
                                EStatusEffectSet.StatDownStatusEffects)
                        },
                        {
                            "Any Special Stat Down", EStatusEffectSetExtensionMethods.GetStatusEffectTypes(
                                EStatusEffectSet.SpecialStatDownStatusEffects)
                        }
                    };

                // The caller receives the table as built, with its case-insensitive comparer, so
                // lookups made through it ignore case too.
                return parseDictionary;
            }
        }
    }
}
