/*
 * Holds one merchandising element from the transport layer as a client model. The constructor
 * copies the name, icon path, tags, asset map and localization keys once, and the two lookups read
 * from those copies afterwards. Subclasses add no state, so the concrete type alone tells which
 * kind of merchandising an instance is.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.AssetMapHolder;
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings.Base
{
    public abstract class Merchandising : ILocalizableItem, IAssetMapHolder
    {
        public readonly string Name;
        public readonly string IconUrl;
        public readonly ReadOnlyCollection<string> Tags;

        private readonly Dictionary<string, string> _localizationMap;

        protected Merchandising(global::Pepe.Client.Services.Transport.Data.Game.Item.Liveops.Event.Merchandising.TMerchandisingElement tMerchandisingElement)
        {
            Name = tMerchandisingElement.Name;
            // Null tags become an empty collection, so Tags is never null and can be enumerated
            // directly.
            Tags = tMerchandisingElement.Tags != null ? new ReadOnlyCollection<string>(tMerchandisingElement.Tags) : new ReadOnlyCollection<string>(new List<string>());
            IconUrl = tMerchandisingElement.IconRelativePath;
            AssetsMap = GameItemUtilities.CreateAssetMap(tMerchandisingElement.AssetsMap);
            _localizationMap = tMerchandisingElement.LocalizationKeysMap;
        }

        public string ItemName { get { return Name; } }

        public Dictionary<EAssetType, string> AssetsMap { get; private set; }

        public string GetAssetId(EAssetType assetType)
        {
            string path;

            // A missing asset type leaves path null, so callers get null rather than an exception.
            AssetsMap.TryGetValue(assetType, out path);

            return path;
        }

        /// <summary>
        /// An element without a localization map yields string.Empty. A map that lacks keyType
        /// yields null, so callers must handle both results.
        /// </summary>
        public string GetLocalizationKey(string keyType)
        {
            if (_localizationMap == null)
            {
                return string.Empty;
            }

            string value;

            _localizationMap.TryGetValue(keyType, out value);

            return value;
        }
    }
}
