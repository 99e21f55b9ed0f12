// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Item;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.External;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log;
using Pepe.Client.Services.Transport.Data.Utils;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Store.Log.Transaction
{
    /// <summary>
    /// Same first four ids as TStorePurchaseConversionLog, plus a TEExternalStoreType at id 5.
    /// </summary>
    public class TStorePurchaseTransactionLog : ThriftStruct
    {
        [ThriftField(1)] public string Id { get; set; }
        [ThriftField(2)] public string ProductIdentifier { get; set; }
        [ThriftField(3)] public TStorePurchaseTransactionLogItems StorePurchaseTransactionLogItems { get; set; }
        [ThriftField(4)] public TEStorePurchaseLogState StorePurchaseLogState { get; set; }
        /// <summary>
        /// A TEExternalStoreType left at its C# default is 0, which none of its members uses.
        /// </summary>
        [ThriftField(5)] public TEExternalStoreType ExternalStoreType { get; set; }
    }

    /// <summary>
    /// Has no payment list, so PurchasedItems is id 2 here but id 3 in the conversion log items;
    /// the two cannot share decoding by id.
    /// </summary>
    public class TStorePurchaseTransactionLogItems : ThriftStruct
    {
        [ThriftField(1)] public List<TItemDrop> RewardedItems { get; set; }
        [ThriftField(2)] public List<TQuantifiedGameItemReference> PurchasedItems { get; set; }
    }
}
