// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Recipe.Consumable.Potion
{
    public class TConsumePotionRecipeRequest : ThriftStruct
    {
        [ThriftField(1)] public string CharacterId { get; set; }
        [ThriftField(2)] public Dictionary<string, short> PotionIdsAndCycles { get; set; }
        [ThriftField(3)] public string RecipeId { get; set; }
    }
}
