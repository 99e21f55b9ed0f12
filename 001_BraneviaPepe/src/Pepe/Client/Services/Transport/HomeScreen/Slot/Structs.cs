// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.HomeScreen.Slot
{
    /// <summary>
    /// Maps home screen slot keys to their content. The default mapping gives each slot the
    /// characters it requires, and the live-ops mapping gives each key a list of event slots, each
    /// with a character identifier and a priority.
    /// </summary>
    public class THomeScreenLiveOpsEventSlots : ThriftStruct
    {
        [ThriftField(1)] public List<THomeScreenSlotLiveOpsEventInfo> Slots { get; set; }
    }

    public class THomeScreenSlot : ThriftStruct
    {
        [ThriftField(1)] public List<string> RequiredCharacterList { get; set; }
    }

    public class THomeScreenSlotLiveOpsEventInfo : ThriftStruct
    {
        [ThriftField(1)] public string CharacterIdentifier { get; set; }
        [ThriftField(2)] public int Priority { get; set; }
    }

    public class THomeScreenSlotResponse : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<string, THomeScreenSlot> DefaultSlotMapping { get; set; }
        /// <summary>
        /// Both maps are string-keyed dictionaries, so reading an absent key through the indexer
        /// throws; TryGetValue avoids that.
        /// </summary>
        [ThriftField(2)] public Dictionary<string, THomeScreenLiveOpsEventSlots> LiveOpsEventsSlotMapping { get; set; }
    }
}
