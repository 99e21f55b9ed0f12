// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Recipe.Alliance
{
    /// <summary>
    /// Eight fields with ids 1 to 8, set in alphabetical order of the property names; binary Thrift
    /// matches them by id, so a new field needs an unused id.
    /// </summary>
    public class TCreateAllianceRecipeRequest : ThriftStruct
    {
        /// <summary>
        /// AllianceDescription, AllianceId and AllianceName are plain strings here; the struct
        /// holds no length limit or other rule for them.
        /// </summary>
        [ThriftField(1)] public string AllianceDescription { get; set; }
        [ThriftField(2)] public string AllianceId { get; set; }
        [ThriftField(3)] public string AllianceName { get; set; }
        [ThriftField(4)] public int MinimumLevel { get; set; }
        [ThriftField(5)] public int MinimumTrophyCount { get; set; }
        /// <summary>
        /// Palette and Source are the same pair of strings that TPlayerProfileAlliance carries
        /// alongside the alliance's Name.
        /// </summary>
        [ThriftField(6)] public string Palette { get; set; }
        [ThriftField(7)] public string RecipeId { get; set; }
        [ThriftField(8)] public string Source { get; set; }
    }
}
