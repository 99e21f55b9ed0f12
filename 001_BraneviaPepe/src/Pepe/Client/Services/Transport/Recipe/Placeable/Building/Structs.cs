// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Recipe.Placeable.Building
{
    public class TAcquireBuildingRecipeRequest : ThriftStruct
    {
        [ThriftField(1)] public string BuildingId { get; set; }
        [ThriftField(2)] public string RecipeId { get; set; }
        [ThriftField(3)] public int X { get; set; }
        [ThriftField(4)] public int Y { get; set; }
        [ThriftField(5)] public int Z { get; set; }
    }

    public class TUpgradeBuildingRecipeRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerBuildingId { get; set; }
        [ThriftField(2)] public string RecipeId { get; set; }
    }
}
