// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Recipe.Crate
{
    public class TInstantOpenCrateRecipeRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerCrateId { get; set; }
        [ThriftField(2)] public string RecipeId { get; set; }
        [ThriftField(3)] public string SharedCrateId { get; set; }
    }

    public class TOpenCrateRecipeRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerCrateId { get; set; }
        [ThriftField(2)] public string RecipeId { get; set; }
        [ThriftField(3)] public string SharedCrateId { get; set; }
    }
}
