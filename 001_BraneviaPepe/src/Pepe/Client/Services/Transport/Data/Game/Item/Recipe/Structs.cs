// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Recipe
{
    public class TRecipeIngredient : ThriftStruct
    {
        [ThriftField(1)] public int Amount { get; set; }
        [ThriftField(2)] public string ItemId { get; set; }
    }
}
