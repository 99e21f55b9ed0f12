// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Recipe.Character
{
    public class TUnlockCharacterRecipeRequest : ThriftStruct
    {
        [ThriftField(1)] public string CharacterId { get; set; }
        [ThriftField(2)] public string RecipeId { get; set; }
    }

    public class TUpgradeCharacterEvolutionRecipeRequest : ThriftStruct
    {
        [ThriftField(1)] public string CharacterId { get; set; }
        [ThriftField(2)] public string RecipeId { get; set; }
    }

    public class TUpgradeCharacterLevelRecipeRequest : ThriftStruct
    {
        [ThriftField(1)] public string CharacterId { get; set; }
        [ThriftField(2)] public string RecipeId { get; set; }
    }

    public class TUpgradeCharacterLevelRecipeResponse : ThriftStruct
    {
    }

    public class TUpgradeCharacterQualityRecipeRequest : ThriftStruct
    {
        [ThriftField(1)] public string CharacterId { get; set; }
        [ThriftField(2)] public string RecipeId { get; set; }
    }
}
