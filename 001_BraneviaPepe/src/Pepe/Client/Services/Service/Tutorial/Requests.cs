// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Tutorial;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Tutorial
{
    /// <summary>
    /// Two tutorial requests on routes under Tutorial/. StartStep sends a TStartStepRequest and its
    /// success reply is typed only as TBase. CompleteStep sends a TCompleteStepRequest and gets a
    /// typed TCompleteStepResponse. Each constructor forwards its route, body and optional
    /// callbacks to the base Request.
    /// </summary>
    public class CompleteStep : Request<TCompleteStepRequest, TCompleteStepResponse, ErrorResponse>
    {
        public CompleteStep(TCompleteStepRequest request, Action<TCompleteStepResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TCompleteStepResponse>> successParsedServiceResponseCallback = null)
            : base("Tutorial/CompleteStep", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The success reply is typed only as TBase, so no reply fields are declared for starting a
    /// step.
    /// </summary>
    public class StartStep : Request<TStartStepRequest, TBase, ErrorResponse>
    {
        public StartStep(TStartStepRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Tutorial/StartStep", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
