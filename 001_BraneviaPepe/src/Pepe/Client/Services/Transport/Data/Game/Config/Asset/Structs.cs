// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Game.Config.Asset
{
    public class TAsset : ThriftStruct
    {
        [ThriftField(1)] public string Id { get; set; }
        [ThriftField(2)] public string Name { get; set; }
        [ThriftField(3)] public string UnityPath { get; set; }
    }

    public enum TEAssetType
    {
        Icon = 1,
        Prefab = 2,
        BACKGROUND = 3,
        CAMPAIGN_BANNER_ASSET = 4,
        CAMPAIGN_BANNER_KEY = 5,
        CAMPAIGN_COVER_IMAGE = 6,
        CAMPAIGN_REGION_IMAGE = 7,
        DEEP_LINK = 8,
        DESCRIPTION_KEY = 9,
        FIND_RESOURCES = 10,
        GACHA_BUTTON_IMAGE = 11,
        GACHA_CHARACTER_GAME_ITEM_ID = 12,
        GACHA_IS_REGIONAL_BOOL = 13,
        GACHA_ROTATION_NAME = 14,
        GACHA_SIDE_BUTTON = 15,
        GACHA_SPIN_BUTTON = 16,
        GACHA_WHEEL = 17,
        ICON = 18,
        IMAGE = 19,
        LEADERBOARDS = 20,
        MATERIAL = 21,
        MODEL_PREFAB = 22,
        PARTICLE = 23,
        REQUIRED_CHARACTERS_KEY = 24,
        SOUND = 25,
        TAZO = 26,
        TITLE_KEY = 27,
        UNLOCK_DESCRIPTION = 28,
    }
}
