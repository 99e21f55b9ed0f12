// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Recipe.Mission.Action
{
    public class TClaimActionRecipeRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerActionId { get; set; }
        [ThriftField(2)] public string RecipeId { get; set; }
    }

    public class TInstantClaimActionRecipeRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerActionId { get; set; }
        [ThriftField(2)] public string RecipeId { get; set; }
    }
}
