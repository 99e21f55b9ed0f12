// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Item;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Store.Product
{
    /// <summary>
    /// Unlike the conversion and transaction products, this has no purchased items, price or reward
    /// fields.
    /// </summary>
    public class TAdvertisingProduct : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(2)] public string IconUrl { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        /// <summary>
        /// LocalizationKeysMap maps string to string and is null on a new instance, like every
        /// collection property in these products.
        /// </summary>
        [ThriftField(4)] public Dictionary<string, string> LocalizationKeysMap { get; set; }
        [ThriftField(5)] public string Name { get; set; }
        [ThriftField(6)] public string ProductDescription { get; set; }
        [ThriftField(7)] public string ProductTitle { get; set; }
        [ThriftField(8)] public short RequiredPlayerLevel { get; set; }
        /// <summary>
        /// SpecialReveal is id 9 here but id 13 in both other product structs.
        /// </summary>
        [ThriftField(9)] public bool SpecialReveal { get; set; }
    }

    public class TConversionProduct : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(2)] public string IconUrl { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        /// <summary>
        /// IsBadged appears in the two purchasable products but not in TAdvertisingProduct.
        /// </summary>
        [ThriftField(4)] public bool IsBadged { get; set; }
        [ThriftField(5)] public Dictionary<string, string> LocalizationKeysMap { get; set; }
        [ThriftField(6)] public string Name { get; set; }
        /// <summary>
        /// Field 7 here is PaymentItemsCurve, a nested TQuantifiedGameItemReferenceCurve;
        /// TTransactionProduct uses id 7 for a PriceReference string, so the two layouts differ
        /// only at that id.
        /// </summary>
        [ThriftField(7)] public TQuantifiedGameItemReferenceCurve PaymentItemsCurve { get; set; }
        [ThriftField(8)] public string ProductDescription { get; set; }
        [ThriftField(9)] public string ProductTitle { get; set; }
        /// <summary>
        /// PurchasedItems is a list of TQuantifiedGameItemReference; a new instance holds null, not
        /// an empty list.
        /// </summary>
        [ThriftField(10)] public List<TQuantifiedGameItemReference> PurchasedItems { get; set; }
        [ThriftField(11)] public short RequiredPlayerLevel { get; set; }
        [ThriftField(12)] public string RewardReference { get; set; }
        [ThriftField(13)] public bool SpecialReveal { get; set; }
    }

    /// <summary>
    /// Apart from id 7, every id and type matches TConversionProduct.
    /// </summary>
    public class TTransactionProduct : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(2)] public string IconUrl { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public bool IsBadged { get; set; }
        [ThriftField(5)] public Dictionary<string, string> LocalizationKeysMap { get; set; }
        [ThriftField(6)] public string Name { get; set; }
        /// <summary>
        /// PriceReference is only a string; it does not hold a SKU or an amount itself.
        /// </summary>
        [ThriftField(7)] public string PriceReference { get; set; }
        [ThriftField(8)] public string ProductDescription { get; set; }
        [ThriftField(9)] public string ProductTitle { get; set; }
        [ThriftField(10)] public List<TQuantifiedGameItemReference> PurchasedItems { get; set; }
        [ThriftField(11)] public short RequiredPlayerLevel { get; set; }
        [ThriftField(12)] public string RewardReference { get; set; }
        [ThriftField(13)] public bool SpecialReveal { get; set; }
    }
}
