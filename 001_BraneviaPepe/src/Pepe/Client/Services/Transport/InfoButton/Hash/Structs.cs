// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.InfoButton;
using Thrift.Collections;

namespace Pepe.Client.Services.Transport.InfoButton.Hash
{
    /// <summary>
    /// Defines requests for reward info by product identifier, by a single reward identifier, or by
    /// sets of reward or hash identifiers. The hash info response maps each identifier to a
    /// TRewardInfo.
    /// </summary>
    public class TGetProductRewardInfoRequest : ThriftStruct
    {
        [ThriftField(1)] public string ProductIdentifier { get; set; }
    }

    public class TGetRewardInfoRequest : ThriftStruct
    {
        [ThriftField(1)] public string RewardIdentifier { get; set; }
    }

    public class TListHashInfoRequest : ThriftStruct
    {
        /// <summary>
        /// A THashSet holds each identifier only once.
        /// </summary>
        [ThriftField(1)] public THashSet<string> HashIdentifiers { get; set; }
    }

    public class TListHashInfoResponse : ThriftStruct
    {
        /// <summary>
        /// Dictionary keys are unique, so each identifier maps to at most one TRewardInfo.
        /// </summary>
        [ThriftField(1)] public Dictionary<string, TRewardInfo> HashInfoMap { get; set; }
    }

    public class TListRewardInfoRequest : ThriftStruct
    {
        [ThriftField(1)] public THashSet<string> RewardIdentifiers { get; set; }
    }
}
