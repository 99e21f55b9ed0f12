// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Item;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log;
using Pepe.Client.Services.Transport.Data.Utils;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Store.Log.Conversion
{
    /// <summary>
    /// A log record holding a product identifier string, a nested items struct at id 3 and a
    /// TEStorePurchaseLogState at id 4.
    /// </summary>
    public class TStorePurchaseConversionLog : ThriftStruct
    {
        [ThriftField(1)] public string Id { get; set; }
        [ThriftField(2)] public string ProductIdentifier { get; set; }
        [ThriftField(3)] public TStorePurchaseConversionLogItems StorePurchaseConversionLogItems { get; set; }
        [ThriftField(4)] public TEStorePurchaseLogState StorePurchaseLogState { get; set; }
    }

    /// <summary>
    /// Unlike the transaction log items, this carries PaymentItems at id 2, which pushes
    /// PurchasedItems to id 3.
    /// </summary>
    public class TStorePurchaseConversionLogItems : ThriftStruct
    {
        /// <summary>
        /// RewardedItems uses TItemDrop, while the other two lists use
        /// TQuantifiedGameItemReference.
        /// </summary>
        [ThriftField(1)] public List<TItemDrop> RewardedItems { get; set; }
        [ThriftField(2)] public List<TQuantifiedGameItemReference> PaymentItems { get; set; }
        [ThriftField(3)] public List<TQuantifiedGameItemReference> PurchasedItems { get; set; }
    }
}
