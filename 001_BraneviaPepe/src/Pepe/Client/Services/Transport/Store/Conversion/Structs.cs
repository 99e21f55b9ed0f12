// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log.Conversion;
using Pepe.Client.Services.Transport.Store;

namespace Pepe.Client.Services.Transport.Store.Conversion
{
    public class TPurchaseConversionProductRequest : ThriftStruct
    {
        [ThriftField(1)] public string ConversionProductId { get; set; }
    }

    public class TPurchaseConversionProductResponse : ThriftStruct
    {
        [ThriftField(1)] public TPurchaseConversionProductResult Result { get; set; }
    }

    public class TPurchaseConversionProductResult : ThriftStruct
    {
        [ThriftField(1)] public TEPurchaseProductResultCode Code { get; set; }
        [ThriftField(2)] public TStorePurchaseConversionLog StorePurchaseConversionLog { get; set; }
    }
}
