// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Game.Config.Asset
{
    /// <summary>
    /// Each property is bound to a Thrift field id by its ThriftField attribute, so the id, not the
    /// property name or its position, identifies the value on the wire, and changing an id stops
    /// data written with the old id from landing in this property.
    /// </summary>
    public class TAsset : ThriftStruct
    {
        [ThriftField(1)] public string Id { get; set; }
        [ThriftField(2)] public string Name { get; set; }
        [ThriftField(3)] public string UnityPath { get; set; }
    }

    /// <summary>
    /// Members 1 to 26 are numbered in alphabetical order of their names; these integers are what
    /// travel as Thrift enum values and what key every AssetsMap dictionary in the other structs.
    /// </summary>
    public enum TEAssetType
    {
        BACKGROUND = 1,
        CAMPAIGN_BANNER_ASSET = 2,
        CAMPAIGN_BANNER_KEY = 3,
        CAMPAIGN_COVER_IMAGE = 4,
        CAMPAIGN_REGION_IMAGE = 5,
        DEEP_LINK = 6,
        DESCRIPTION_KEY = 7,
        FIND_RESOURCES = 8,
        GACHA_BUTTON_IMAGE = 9,
        GACHA_CHARACTER_GAME_ITEM_ID = 10,
        GACHA_IS_REGIONAL_BOOL = 11,
        GACHA_ROTATION_NAME = 12,
        GACHA_SIDE_BUTTON = 13,
        GACHA_SPIN_BUTTON = 14,
        GACHA_WHEEL = 15,
        ICON = 16,
        IMAGE = 17,
        LEADERBOARDS = 18,
        MATERIAL = 19,
        MODEL_PREFAB = 20,
        PARTICLE = 21,
        REQUIRED_CHARACTERS_KEY = 22,
        SOUND = 23,
        TAZO = 24,
        TITLE_KEY = 25,
        UNLOCK_DESCRIPTION = 26,
        /// <summary>
        /// Prefab has its own value 27, distinct from MODEL_PREFAB at 20.
        /// </summary>
        Prefab = 27,
        /// <summary>
        /// Icon is an alias with the same value 16 as ICON, so both names parse to one key, an
        /// AssetsMap cannot hold both as separate entries, and ToString on 16 may return either
        /// name.
        /// </summary>
        Icon = ICON,
    }
}
