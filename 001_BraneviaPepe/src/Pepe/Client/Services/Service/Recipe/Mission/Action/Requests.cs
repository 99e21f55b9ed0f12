// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Mission.Action;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Recipe.Mission.Action
{
    /// <summary>
    /// Inside this namespace, Action&lt;...&gt; still means System.Action&lt;T&gt;, because a
    /// namespace can only match a name used without type arguments. The generic name therefore
    /// resolves through using System, despite the enclosing namespace being named Action.
    /// </summary>
    public class ProcessClaimActionRecipe : Request<TClaimActionRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// Sends the TClaimActionRecipeRequest and expects a TProcessRecipeResponse.
        /// </summary>
        public ProcessClaimActionRecipe(TClaimActionRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Mission/Action/ProcessClaimActionRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The instant claim has its own request type but shares the TProcessRecipeResponse reply with
    /// ProcessClaimActionRecipe.
    /// </summary>
    public class ProcessInstantClaimActionRecipe : Request<TInstantClaimActionRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required; the callbacks are optional.
        /// </summary>
        public ProcessInstantClaimActionRecipe(TInstantClaimActionRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Mission/Action/ProcessInstantClaimActionRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
