// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Skill
{
    /// <summary>
    /// Values start at 1, so a property of this type left at its C# default holds 0, which matches
    /// no member.
    /// </summary>
    public enum TEPassiveType
    {
        Comeback = 1,
        Friendship = 2,
        Regional = 3,
        Rivalry = 4,
        Trait = 5,
    }

    /// <summary>
    /// The same rule applies as for TEPassiveType: only 1 to 3 are named, and renaming a member is
    /// harmless while renumbering it breaks decoding.
    /// </summary>
    public enum TEPowerType
    {
        Binary = 1,
        FiveStars = 2,
        Incremental = 3,
    }

    public class TPassiveSkill : ThriftStruct
    {
        [ThriftField(1)] public string Id { get; set; }
        [ThriftField(2)] public int MaximumInstances { get; set; }
        [ThriftField(3)] public string Name { get; set; }
        [ThriftField(4)] public short RequiredPlayerLevel { get; set; }
        /// <summary>
        /// Type sits at id 5 here, while TPrankSkill puts PowerType at id 4 and RequiredPlayerLevel
        /// at id 5.
        /// </summary>
        [ThriftField(5)] public TEPassiveType Type { get; set; }
    }

    public class TPrankSkill : ThriftStruct
    {
        [ThriftField(1)] public string Id { get; set; }
        [ThriftField(2)] public int MaximumInstances { get; set; }
        [ThriftField(3)] public string Name { get; set; }
        [ThriftField(4)] public TEPowerType PowerType { get; set; }
        [ThriftField(5)] public short RequiredPlayerLevel { get; set; }
    }
}
