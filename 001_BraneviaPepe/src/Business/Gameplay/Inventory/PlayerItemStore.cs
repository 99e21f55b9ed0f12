/*
 * Converts a store transport record into a player item that the store UI can localize and draw. It
 * parses the banner colour, builds the asset map, and splits the product references into tagged
 * groups plus a flat list of every product. Copy then refreshes an existing store from another one
 * and shares that store's collections. As ILocalizableItem and IAssetMapHolder, it exposes its
 * name and asset map to code that works through those interfaces.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.AssetMapHolder;
using Pepe.Client.Services.Transport.Data.Player.Item.Store;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// A store as the server offers it to the player: its products, in groups by tag, and its banner.
    /// </summary>
    [Serializable]
    public class PlayerItemStore : PlayerItem, ILocalizableItem, IAssetMapHolder
    {
        public string Name;
        public int Priority;
        public int Version;
        public EStoreIdentifier StoreIdentifier;
        public EBannerType BannerType;
        public string BannerText;
        /// <summary>
        /// White is the fallback, kept when the record's colour text is empty or cannot be parsed.
        /// </summary>
        public Color BannerColor = Color.white;
        public Dictionary<EAssetType, string> AssetsMap = new Dictionary<EAssetType, string>();
        public List<GIItemReferenceGroup> ProductReferenceGroups = new List<GIItemReferenceGroup>();
        public List<StoreProduct> OriginalProducts = new List<StoreProduct>();

        public PlayerItemStore()
        {
            Type = EPlayerItemType.Store;
        }

        public PlayerItemStore(TPlayerStore obj) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
            Name = obj.Name;
            Priority = obj.Priority;
            Version = obj.Version;
            StoreIdentifier = ThriftEnumConversion.ToEStoreIdentifier(obj.StoreIdentifier);
            BannerType = ThriftEnumConversion.ToEBannerType(obj.BannerType);
            BannerText = obj.BannerText;
            Color color;
            // TryParseHtmlString accepts forms such as "#FF8800" or a colour name. For "#FF8800",
            // BannerColor becomes orange; an empty string or "not-a-colour" leaves it white.
            if (!string.IsNullOrEmpty(obj.BannerColor) && ColorUtility.TryParseHtmlString(obj.BannerColor, out color))
            {
                BannerColor = color;
            }

            // Replaces the empty dictionary from the field initializer with the one built by
            // GameItemUtilities.
            AssetsMap = GameItemUtilities.CreateAssetMap(obj.AssetsMap);
            if (obj.ProductReferenceGroupList != null)
            {
                // Each reference is added twice: as a ProductReference in its tagged group and as
                // a StoreProduct in OriginalProducts. Groups of 2 and 3 references give 2 tagged
                // groups and 5 products, in record order.
                foreach (var group in obj.ProductReferenceGroupList)
                {
                    var references = new List<ProductReference>();
                    foreach (var reference in group.PrioritizedModelReferences)
                    {
                        references.Add(new ProductReference(reference));
                        OriginalProducts.Add(new StoreProduct(reference));
                    }

                    ProductReferenceGroups.Add(new GIItemReferenceGroup(group.Tag, references));
                }
            }
        }

        public string ItemName { get { return Name; } }

        Dictionary<EAssetType, string> IAssetMapHolder.AssetsMap { get { return AssetsMap; } }

        /// <summary>
        /// A store's texts are keyed by its name, whatever the key type (the store list shows Name localized).
        /// </summary>
        public string GetLocalizationKey(string keyType)
        {
            return Name;
        }

        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            var item = src as PlayerItemStore;
            if (item == null)
            {
                return;
            }

            Name = item.Name;
            Priority = item.Priority;
            Version = item.Version;
            StoreIdentifier = item.StoreIdentifier;
            BannerType = item.BannerType;
            BannerText = item.BannerText;
            BannerColor = item.BannerColor;
            // These assignments share the source's dictionary and lists instead of copying them.
            AssetsMap = item.AssetsMap;
            ProductReferenceGroups = item.ProductReferenceGroups;
            OriginalProducts = item.OriginalProducts;
        }
    }
}
