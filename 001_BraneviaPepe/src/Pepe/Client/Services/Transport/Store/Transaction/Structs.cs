// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log.Transaction;
using Pepe.Client.Services.Transport.Store;

namespace Pepe.Client.Services.Transport.Store.Transaction
{
    public class TFinishPurchaseTransactionProductRequest : ThriftStruct
    {
        [ThriftField(1)] public string ExternalStoreReceipt { get; set; }
        [ThriftField(2)] public int LocalCurrencyAmount { get; set; }
        [ThriftField(3)] public string LocalCurrencyName { get; set; }
        [ThriftField(4)] public string StoreId { get; set; }
        [ThriftField(5)] public string StorePurchaseTransactionLogId { get; set; }
        [ThriftField(6)] public int StoreVersion { get; set; }
        [ThriftField(7)] public int UsdAmount { get; set; }
    }

    public class TFinishPurchaseTransactionProductResponse : ThriftStruct
    {
        [ThriftField(1)] public TPurchaseTransactionProductResult Result { get; set; }
    }

    public class TFinishPurchaseTransactionProductWithSkuRequest : ThriftStruct
    {
        [ThriftField(1)] public string ExternalStoreReceipt { get; set; }
        [ThriftField(2)] public int LocalCurrencyAmount { get; set; }
        [ThriftField(3)] public string LocalCurrencyName { get; set; }
        [ThriftField(4)] public string ProductSku { get; set; }
        [ThriftField(5)] public string StoreId { get; set; }
        [ThriftField(6)] public int StoreVersion { get; set; }
        [ThriftField(7)] public int UsdAmount { get; set; }
    }

    public class TPurchaseTransactionProductResult : ThriftStruct
    {
        [ThriftField(1)] public TEPurchaseProductResultCode Code { get; set; }
        [ThriftField(2)] public TStorePurchaseTransactionLog StorePurchaseTransactionLog { get; set; }
    }

    public class TStartPurchaseTransactionProductRequest : ThriftStruct
    {
        [ThriftField(1)] public string TransactionProductId { get; set; }
    }

    public class TStartPurchaseTransactionProductResponse : ThriftStruct
    {
        [ThriftField(1)] public TPurchaseTransactionProductResult Result { get; set; }
    }
}
