using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.AssetMapHolder;

namespace Branevia.Pepe.Common.Localization
{
    /// <summary>
    /// Finds the localization key of an item's text: the key its asset map names for that text, or
    /// else the key the item builds itself from the key type ("TITLE", "DESCRIPTION").
    /// </summary>
    public static class LocalizationFacade
    {
        public static string GetLocalizationKey<T>(T item, string keyType, Assets.AssetFacade assetFacade, EAssetType assetType)
            where T : ILocalizableItem, IAssetMapHolder
        {
            return GetLocalizationKey(item, keyType, assetFacade, item, assetType);
        }

        public static string GetLocalizationKey(ILocalizableItem item, IAssetMapHolder source, string keyType, Assets.AssetFacade assetFacade, EAssetType assetType)
        {
            return GetLocalizationKey(item, keyType, assetFacade, source, assetType);
        }

        public static string GetLocalizationKey(ILocalizableItem item, string keyType, Assets.AssetFacade assetFacade, IAssetMapHolder source, EAssetType assetType)
        {
            if (source != null && source.AssetsMap != null && source.AssetsMap.ContainsKey(assetType))
            {
                string mappedKey = assetFacade.GetMappedAssetUnityPath(source, assetType);
                if (!string.IsNullOrEmpty(mappedKey))
                {
                    return mappedKey;
                }
            }

            return item != null ? item.GetLocalizationKey(keyType) : string.Empty;
        }
    }
}
