/*
 * Turns the home screen slot response into two lookups per slot: a set of default character ids
 * and a list of live-ops override characters sorted by ascending Priority. Callers ask
 * GetOverrideCharacters first and fall back to Default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Transport.HomeScreen.Slot;

namespace Branevia.Pepe.Core.PepePlatform.Services.HomeScreen
{
    public class CharactersSlotsData
    {
        private static readonly LiveOpsCharacterComparer _liveOpsCharacterComparer = new LiveOpsCharacterComparer();

        public Dictionary<string, HashSet<string>> Default;
        public Dictionary<string, List<LiveOpsCharacter>> Override;

        public CharactersSlotsData(THomeScreenSlotResponse obj)
        {
            // Each default slot's required list becomes a HashSet, so duplicate character ids in
            // one slot collapse to one.
            Default = new Dictionary<string, HashSet<string>>(obj.DefaultSlotMapping.Count);
            var defaultSlots = obj.DefaultSlotMapping.ToList();
            foreach (var defaultSlot in defaultSlots)
                Default.Add(defaultSlot.Key, new HashSet<string>(defaultSlot.Value.RequiredCharacterList));

            // Each override slot's entries are converted and sorted by CreateLiveOpsCharacters
            // before being stored.
            Override = new Dictionary<string, List<LiveOpsCharacter>>(obj.LiveOpsEventsSlotMapping.Count);
            var overrideSlots = obj.LiveOpsEventsSlotMapping.ToList();
            foreach (var liveOpsSlot in overrideSlots)
                Override.Add(liveOpsSlot.Key, CreateLiveOpsCharacters(liveOpsSlot.Value.Slots));
        }

        /// <summary>
        /// Check if any override exists for this slot
        /// </summary>
        public bool GetOverrideCharacters(string slot, out List<string> result)
        {
            // result stays null whenever the method returns false; on true it holds the ids in
            // ascending Priority order.
            result = null;

            if (Override.TryGetValue(slot, out var slotCharactersGroup))
            {
                result = slotCharactersGroup.Select(item => item.Id).ToList();
                return true;
            }

            return false;
        }

        private List<LiveOpsCharacter> CreateLiveOpsCharacters(List<THomeScreenSlotLiveOpsEventInfo> obj)
        {
            var result = new List<LiveOpsCharacter>(obj.Count);

            for (var i = 0; i < obj.Count; i++) result.Add(new LiveOpsCharacter(obj[i]));

            // List.Sort is not stable, so characters with equal Priority may come out in any
            // order.
            result.Sort(_liveOpsCharacterComparer);
            return result;
        }

        public class LiveOpsCharacter
        {
            public LiveOpsCharacter(THomeScreenSlotLiveOpsEventInfo obj)
            {
                Id = obj.CharacterIdentifier;
                Priority = obj.Priority;
            }

            public string Id { get; private set; }
            public int Priority { get; private set; }
        }

        private class LiveOpsCharacterComparer : IComparer<LiveOpsCharacter>
        {
            /// <summary>
            /// Orders by Priority, lowest first: priorities 1 and 3 give -1, equal priorities give
            /// 0.
            /// </summary>
            public int Compare(LiveOpsCharacter x, LiveOpsCharacter y)
            {
                var result = 0;

                if (x.Priority > y.Priority)
                    result = 1;
                else if (x.Priority < y.Priority)
                    result = -1;

                return result;
            }
        }
    }
}
