// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.InfoButton
{
    /// <summary>
    /// Describes what a reward can give. TRewardInfo splits its TRewardItem entries into
    /// guaranteed, jackpot and possible lists plus a list of groups, and the two responses return
    /// one TRewardInfo or a list of them.
    /// </summary>
    public class TGetRewardInfoResponse : ThriftStruct
    {
        [ThriftField(1)] public TRewardInfo Info { get; set; }
    }

    public class TListRewardInfoResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TRewardInfo> InfoList { get; set; }
    }

    public class TRewardInfo : ThriftStruct
    {
        [ThriftField(1)] public string RewardId { get; set; }
        [ThriftField(2)] public List<TRewardItem> Guaranteed { get; set; }
        [ThriftField(3)] public List<TRewardItem> Jackpot { get; set; }
        [ThriftField(4)] public List<TRewardItem> Possible { get; set; }
        /// <summary>
        /// OneGuaranteed is a Thrift list whose elements are lists, and each inner list is its own
        /// group. For example, two groups of three items travel as a two-element outer list, each
        /// element holding three items.
        /// </summary>
        [ThriftField(5)] public List<List<TRewardItem>> OneGuaranteed { get; set; }
    }

    public class TRewardItem : ThriftStruct
    {
        [ThriftField(1)] public string DescriptionKey { get; set; }
        [ThriftField(2)] public string GameItemId { get; set; }
        [ThriftField(3)] public string Icon { get; set; }
        /// <summary>
        /// Max is field 4 and Min is field 5. Nothing here keeps Min at or below Max, and Weight is
        /// a plain int.
        /// </summary>
        [ThriftField(4)] public int Max { get; set; }
        [ThriftField(5)] public int Min { get; set; }
        [ThriftField(6)] public bool Special { get; set; }
        [ThriftField(7)] public int Weight { get; set; }
    }
}
