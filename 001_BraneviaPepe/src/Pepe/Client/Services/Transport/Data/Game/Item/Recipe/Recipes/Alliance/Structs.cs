// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Alliance
{
    /// <summary>
    /// Uses the same ids 1 to 8 as the character recipe structs: ApplicableTo, AssetsMap, Id,
    /// IgnorePlayerLevelRequirement, Ingredients, Name, RequiredPlayerLevel and RewardReference.
    /// </summary>
    public class TCreateAllianceRecipe : ThriftStruct
    {
        /// <summary>
        /// ApplicableTo is a list of strings; it can be empty, which is distinct from null.
        /// </summary>
        [ThriftField(1)] public List<string> ApplicableTo { get; set; }
        [ThriftField(2)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        /// <summary>
        /// A bool reads false unless set, so an instance that never assigns it has the flag off.
        /// </summary>
        [ThriftField(4)] public bool IgnorePlayerLevelRequirement { get; set; }
        /// <summary>
        /// Ingredients is an ordered list of TRecipeIngredient from the Item.Recipe namespace.
        /// </summary>
        [ThriftField(5)] public List<TRecipeIngredient> Ingredients { get; set; }
        [ThriftField(6)] public string Name { get; set; }
        [ThriftField(7)] public short RequiredPlayerLevel { get; set; }
        [ThriftField(8)] public string RewardReference { get; set; }
    }
}
