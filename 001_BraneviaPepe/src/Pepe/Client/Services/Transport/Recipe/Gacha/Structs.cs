// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Utils;

namespace Pepe.Client.Services.Transport.Recipe.Gacha
{
    public class TOpenGachaRecipeRequest : ThriftStruct
    {
        [ThriftField(1)] public string GachaId { get; set; }
        [ThriftField(2)] public string RecipeId { get; set; }
    }

    public class TOpenGachaRecipeResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TItemDrop> ItemDrops { get; set; }
        [ThriftField(2)] public int WedgeIndex { get; set; }
        /// <summary>The ids of the player items (and shared crates) that the spin changed.</summary>
        [ThriftField(3)] public List<string> ModifiedPlayerItemIds { get; set; }
    }
}
