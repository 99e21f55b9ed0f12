// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;

namespace Pepe.Client.Services.Transport.Data.Prioritization
{
    /// <summary>
    /// Defines how prioritized content is described. A reference group holds weighted, tagged model
    /// references, and each reference has a visibility, a level requirement, localization keys and
    /// a rotation time. TSinglePrioritizedModelReference carries one reference as a plain string.
    /// Both enums give each upper-case member a mixed-case alias with the same value.
    /// </summary>
    public enum TEPrioritizedElementDescriptionType
    {
        TEXT = 1,
        CURRENCY = 2,
        /// <summary>
        /// An alias shares the value of its upper-case member, so Currency and CURRENCY are both 2
        /// and compare equal. For a value with two names, Enum.ToString may return either one, so
        /// compare values, not names.
        /// </summary>
        Currency = CURRENCY,
        Text = TEXT,
    }

    public enum TEPrioritizedElementVisibility
    {
        AVAILABLE = 1,
        BLOCKED = 2,
        UNAVAILABLE = 3,
        /// <summary>
        /// Each alias equals its upper-case member; for example, Blocked and BLOCKED are both 2.
        /// Parsing either name yields the same value.
        /// </summary>
        Available = AVAILABLE,
        Blocked = BLOCKED,
        Unavailable = UNAVAILABLE,
    }

    public class TPrioritizedModelReference : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        /// <summary>
        /// CurrentPosition and Weight are Thrift i16 here. Weight is an int, a Thrift i32, in
        /// TSinglePrioritizedModelReference, so the same name has a different wire type there.
        /// </summary>
        [ThriftField(2)] public short CurrentPosition { get; set; }
        [ThriftField(3)] public string Description { get; set; }
        [ThriftField(4)] public TEPrioritizedElementDescriptionType DescriptionType { get; set; }
        [ThriftField(5)] public TEPrioritizedElementVisibility ElementVisibility { get; set; }
        [ThriftField(6)] public int LevelRequirement { get; set; }
        [ThriftField(7)] public Dictionary<string, string> LocalizationKeysMap { get; set; }
        /// <summary>
        /// Here the model reference is a list of strings, while TSinglePrioritizedModelReference
        /// carries ModelReference as a single string.
        /// </summary>
        [ThriftField(8)] public List<string> ModelReferenceIdentifier { get; set; }
        [ThriftField(9)] public long NextRotationTime { get; set; }
        [ThriftField(10)] public string Tag { get; set; }
        [ThriftField(11)] public short Weight { get; set; }
    }

    public class TPrioritizedModelReferenceGroup : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(2)] public string Description { get; set; }
        [ThriftField(3)] public TEPrioritizedElementDescriptionType DescriptionType { get; set; }
        [ThriftField(4)] public TEPrioritizedElementVisibility ElementVisibility { get; set; }
        [ThriftField(5)] public int LevelRequirement { get; set; }
        /// <summary>
        /// A group nests its references as a list of TPrioritizedModelReference, each with its own
        /// visibility and level requirement besides the group's own.
        /// </summary>
        [ThriftField(6)] public List<TPrioritizedModelReference> PrioritizedModelReferences { get; set; }
        [ThriftField(7)] public string Tag { get; set; }
        [ThriftField(8)] public short Weight { get; set; }
    }

    public class TSinglePrioritizedModelReference : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(2)] public string Description { get; set; }
        [ThriftField(3)] public TEPrioritizedElementDescriptionType DescriptionType { get; set; }
        [ThriftField(4)] public int LevelRequirement { get; set; }
        [ThriftField(5)] public string ModelReference { get; set; }
        [ThriftField(6)] public string Tag { get; set; }
        [ThriftField(7)] public int Weight { get; set; }
    }
}
