// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.HomeScreen.Slot;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.HomeScreen.Slot
{
    /// <summary>
    /// Binds HomeScreen/Slot/GetSlots to THomeScreenSlotResponse on the Request base variant that
    /// has no request type. The constructor therefore sends no body and takes only the three
    /// optional callbacks.
    /// </summary>
    public class GetSlots : Request<THomeScreenSlotResponse, ErrorResponse>
    {
        public GetSlots(Action<THomeScreenSlotResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<THomeScreenSlotResponse>> successParsedServiceResponseCallback = null)
            : base("HomeScreen/Slot/GetSlots", successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
