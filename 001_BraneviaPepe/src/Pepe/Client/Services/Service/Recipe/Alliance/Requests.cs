// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Alliance;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Recipe.Alliance
{
    /// <summary>
    /// Sends a TCreateAllianceRecipeRequest and decodes the reply as TProcessRecipeResponse. That
    /// shared result type, from Transport.Recipe, is also used by most other recipe requests in
    /// these files.
    /// </summary>
    public class ProcessCreateAllianceRecipe : Request<TCreateAllianceRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required, and the callbacks default to null.
        /// </summary>
        public ProcessCreateAllianceRecipe(TCreateAllianceRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Alliance/ProcessCreateAllianceRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
