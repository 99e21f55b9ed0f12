// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Data.Game.Item.Title;
using Pepe.Client.Services.Transport.Title;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Title
{
    /// <summary>
    /// Three title requests on routes under Title/. ListGameTitles sends an untyped TBase body and
    /// expects a TListGameTitleResponse. ChangeActivePlayerTitle sends a
    /// TChangePlayerActiveTitleRequest, and DisablePlayerTitle sends a bare TBase. The last two
    /// type their success reply only as TBase, so their success callbacks get a Thrift struct with
    /// no fields declared here.
    /// </summary>
    public class ListGameTitles : Request<TBase, TListGameTitleResponse, ErrorResponse>
    {
        public ListGameTitles(TBase request, Action<TListGameTitleResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TListGameTitleResponse>> successParsedServiceResponseCallback = null)
            : base("Title/ListGameTitles", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The class and route say ChangeActivePlayerTitle, while the request type is named
    /// TChangePlayerActiveTitleRequest with the words in another order.
    /// </summary>
    public class ChangeActivePlayerTitle : Request<TChangePlayerActiveTitleRequest, TBase, ErrorResponse>
    {
        public ChangeActivePlayerTitle(TChangePlayerActiveTitleRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Title/ChangeActivePlayerTitle", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Both body and reply are plain TBase; no typed field names the title, and any Thrift struct
    /// the caller passes is accepted as the body.
    /// </summary>
    public class DisablePlayerTitle : Request<TBase, TBase, ErrorResponse>
    {
        public DisablePlayerTitle(TBase request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Title/DisablePlayerTitle", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
