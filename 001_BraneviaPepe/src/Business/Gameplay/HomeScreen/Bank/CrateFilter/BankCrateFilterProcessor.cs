using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.DataStructures;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Bank.CrateFilter
{
    /// <summary>
    /// Picks one slot to feature by running filters in priority order. Each filter narrows the
    /// candidates left by the previous ones; the first filter that leaves exactly one candidate
    /// decides.
    /// </summary>
    public sealed class BankCrateFilterProcessor
    {
        /// <summary>
        /// A filter appends its matches to result, which the caller clears before each call. It
        /// must not modify database.
        /// </summary>
        private delegate void BankCrateFilterFunc(List<BankAndCrateInfo> database, ref List<BankAndCrateInfo> result);

        private readonly BankCrateFilterFunc[] _filters;

        // Provide a reusable list to avoid generating garbage with each processing (which can be a lot)
        private List<BankAndCrateInfo> _filteredList;

        public BankCrateFilterProcessor()
        {
            // The order here is the priority order. Stolen slots win over ready-to-open crates,
            // which win over empty slots, and so on down to the latest unlocked slot.
            _filters = new BankCrateFilterFunc[]
            {
                FilterBankStolenCrate,
                FilterReadyToOpenCrate,
                FilterEmptyBankSlotCrate,
                FilterCheapestExpediteCrate,
                FilterHighestOriginalTimeToOpenCrate,
                FilterLatestUnlockedBankCrate
            };
        }

        /// <summary>
        /// Returns null when every filter leaves zero or several candidates. Callers dereference
        /// the result, so the last filter is what usually produces the single match.
        /// </summary>
        public BankAndCrateInfo Process(List<BankAndCrateInfo> banksAndCrates)
        {
            // The filtered list must have banks.Count items to avoid any reallocation
            if (_filteredList == null)
            {
                // Capacity is fixed by the first call's count. Later calls with more items still
                // work, but the list grows.
                _filteredList = new List<BankAndCrateInfo>(banksAndCrates.Count);
            }

            BankAndCrateInfo bestMatch = null;

            // Store a copy of the database to avoid losing information (FilterBankStolen, FilterReadyToOpenCrate)
            using (PooledList<BankAndCrateInfo> dataBase = PooledList<BankAndCrateInfo>.Get())
            {
                // The working copy shrinks to each filter's matches. A filter that matches nothing
                // leaves it untouched, so the next filter sees the same candidates. For example,
                // with no stolen slot, all slots go on to the ready-to-open check.
                dataBase.AddRange(banksAndCrates);

                for (int i = 0; i < _filters.Length; i++)
                {
                    _filteredList.Clear();

                    _filters[i](dataBase, ref _filteredList);

                    // Only keep processing if more than 0 elements were found
                    if (_filteredList.Count > 0)
                    {
                        // If only one is found stop here since no more processing is necessary
                        if (_filteredList.Count == 1)
                        {
                            // The break skips every lower-priority filter, so one stolen slot is
                            // featured even if other crates are ready.
                            bestMatch = _filteredList[0];
                            break;
                        }

                        // Here we know more than one item was filtered
                        dataBase.Clear();
                        dataBase.AddRange(_filteredList);
                    }
                }
            }

            return bestMatch;
        }

        // Filter banks that are stolen
        public void FilterBankStolenCrate(List<BankAndCrateInfo> database, ref List<BankAndCrateInfo> result)
        {
            foreach (var bankAndCrate in database)
            {
                // Only the Revenge status counts as stolen.
                if (bankAndCrate.Bank.Status != BankSlotStatus.Revenge) continue;

                result.Add(bankAndCrate);
            }
        }

        // Filter banks that the player can open
        public void FilterReadyToOpenCrate(List<BankAndCrateInfo> database, ref List<BankAndCrateInfo> result)
        {
            foreach (var bankAndCrate in database)
            {
                if (bankAndCrate.Crate == null) continue;
                // A crate with zero seconds left is ready. Slots with no crate are skipped.
                if (bankAndCrate.Crate.TimeToOpenInSeconds != 0) continue;

                result.Add(bankAndCrate);
            }
        }

        // Filter banks that don't have a crate
        public void FilterEmptyBankSlotCrate(List<BankAndCrateInfo> database, ref List<BankAndCrateInfo> result)
        {
            foreach (var bankAndCrate in database)
            {
                // Locked slots are never featured as empty. Only unlocked slots without a crate
                // qualify.
                if (bankAndCrate.Bank.Status == BankSlotStatus.Locked) continue;
                if (bankAndCrate.Crate != null) continue;

                result.Add(bankAndCrate);
            }

            // Check if we need to filter the results even more
            // Keep only the empty slot with the highest required level
            if (result.Count > 1)
            {
                // Ties on the highest level keep the earliest slot, because the comparison is a
                // strict greater-than.
                int idx = -1;
                for (int i = 0; i < result.Count; i++)
                {
                    if (idx == -1 || result[i].Bank.RequiredPlayerLevel > result[idx].Bank.RequiredPlayerLevel)
                    {
                        idx = i;
                    }
                }

                var latestBankUnlocked = result[idx];
                result.Clear();
                result.Add(latestBankUnlocked);
            }
        }

        // Filter all crates that can be opened with the cheapest cost
        public void FilterCheapestExpediteCrate(List<BankAndCrateInfo> database, ref List<BankAndCrateInfo> result)
        {
            int lowestExpediteCost = int.MaxValue;
            foreach (var bankAndCrate in database)
            {
                if (bankAndCrate.Crate == null) continue;

                int currentExpediteCost = bankAndCrate.Crate.CostToOpen;
                // Every crate tied at the lowest cost is kept, so the next filter can break the
                // tie. Slots without a crate drop out here whenever any crate exists.
                if (currentExpediteCost > lowestExpediteCost) continue;

                // If we found a better option reset our search
                if (currentExpediteCost < lowestExpediteCost)
                {
                    lowestExpediteCost = currentExpediteCost;
                    result.Clear();
                }

                result.Add(bankAndCrate);
            }
        }

        // If we have multiple free crates to open, we need the one that would have the longest
        // wait time if we used the player currency to speed it up instead
        public void FilterHighestOriginalTimeToOpenCrate(List<BankAndCrateInfo> database, ref List<BankAndCrateInfo> result)
        {
            // Starting at zero means crates with zero or negative original time still count when
            // nothing is larger.
            long highestTimeToOpenCrateInMillis = 0L;
            foreach (var bankAndCrate in database)
            {
                if (bankAndCrate.Crate == null) continue;

                long timeInMillis = bankAndCrate.Crate.OriginalTimeToOpenMillis;
                if (timeInMillis < highestTimeToOpenCrateInMillis) continue;

                if (timeInMillis > highestTimeToOpenCrateInMillis)
                {
                    highestTimeToOpenCrateInMillis = timeInMillis;
                    result.Clear();
                }

                result.Add(bankAndCrate);
            }
        }

        // If we have multiple empty slots or busy slots, get the one that requires the top level
        public void FilterLatestUnlockedBankCrate(List<BankAndCrateInfo> database, ref List<BankAndCrateInfo> result)
        {
            // Starting at zero means unlocked slots whose level is zero or below still qualify.
            // Locked slots never do.
            int latestLevel = 0;
            foreach (var bankAndCrate in database)
            {
                if (bankAndCrate.Bank.Status == BankSlotStatus.Locked) continue;

                int currentLevelRequired = bankAndCrate.Bank.RequiredPlayerLevel;
                if (currentLevelRequired < latestLevel) continue;
                if (currentLevelRequired > latestLevel)
                {
                    latestLevel = currentLevelRequired;
                    result.Clear();
                }

                result.Add(bankAndCrate);
            }

            // If we have more than one and they are equal in order sort by 
            // Bank name and pick the first (better than random every time?)
            // This should be an edge case so performance impact is low anyway
            if (result.Count > 1)
            {
                // Sorting by name makes the tie-break stable between calls instead of depending on
                // list order.
                var lastAndFirstBankByName = result.OrderBy(i => i.Bank.Name).FirstOrDefault();
                result.Clear();
                result.Add(lastAndFirstBankByName);
            }
        }
    }
}
