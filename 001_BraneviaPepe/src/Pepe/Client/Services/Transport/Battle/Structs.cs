// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Battle.Input;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.Matchmaking.V1;

namespace Pepe.Client.Services.Transport.Battle
{
    /// <summary>
    /// Raid structs. A start request names a matchmaking target, or for revenge a player and a
    /// shared crate, and both start replies return a PlayerRaidId and an int Seed. The end request
    /// sends that PlayerRaidId with the battle inputs, character power maps, result and stars. Its
    /// reply reports item drops, the trophy change and the reward-limit state.
    /// </summary>
    public class TEndRaidRequest : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<string, int> AttackerCharactersPower { get; set; }
        [ThriftField(2)] public List<TBattleInput> BattleInputs { get; set; }
        [ThriftField(3)] public Dictionary<string, int> DefenderCharactersPower { get; set; }
        [ThriftField(4)] public List<string> PlayerCharacterIds { get; set; }
        /// <summary>
        /// No other field here names the raid, so this id is what ties the end request to the raid
        /// that a start reply returned.
        /// </summary>
        [ThriftField(5)] public string PlayerRaidId { get; set; }
        [ThriftField(6)] public int StarCount { get; set; }
        [ThriftField(7)] public bool Win { get; set; }
    }

    public class TEndRaidResponse : ThriftStruct
    {
        [ThriftField(1)] public bool AtRewardLimit { get; set; }
        [ThriftField(2)] public List<TItemDrop> ItemDrops { get; set; }
        [ThriftField(3)] public long NextRewardReset { get; set; }
        /// <summary>
        /// TrophiesOutcome is a signed int, so negative values fit.
        /// </summary>
        [ThriftField(4)] public int TrophiesOutcome { get; set; }
    }

    public class TRevengeInfoRequest : ThriftStruct
    {
        [ThriftField(1)] public string SharedCrateId { get; set; }
    }

    public class TRevengeInfoResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TMatchmakingDefender> DefenderList { get; set; }
        [ThriftField(2)] public int Level { get; set; }
        [ThriftField(3)] public string Name { get; set; }
        [ThriftField(4)] public string PlayerId { get; set; }
        [ThriftField(5)] public int Rating { get; set; }
        [ThriftField(6)] public string Region { get; set; }
    }

    public class TStartRaidRequest : ThriftStruct
    {
        [ThriftField(1)] public string MatchmakingTargetId { get; set; }
    }

    public class TStartRaidResponse : ThriftStruct
    {
        [ThriftField(1)] public string PlayerRaidId { get; set; }
        /// <summary>
        /// TStartRevengeResponse repeats this shape, a raid id and an int Seed, as a separate type.
        /// </summary>
        [ThriftField(2)] public int Seed { get; set; }
    }

    public class TStartRevengeRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerId { get; set; }
        [ThriftField(2)] public string SharedCrateId { get; set; }
    }

    public class TStartRevengeResponse : ThriftStruct
    {
        [ThriftField(1)] public string PlayerRaidId { get; set; }
        [ThriftField(2)] public int Seed { get; set; }
    }
}
