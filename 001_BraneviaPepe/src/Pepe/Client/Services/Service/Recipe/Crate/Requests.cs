// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Crate;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Recipe.Crate
{
    /// <summary>
    /// Opens a crate through a TOpenCrateRecipeRequest, and the reply is the shared
    /// TProcessRecipeResponse.
    /// </summary>
    public class ProcessOpenCrateRecipe : Request<TOpenCrateRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required; the callbacks are optional.
        /// </summary>
        public ProcessOpenCrateRecipe(TOpenCrateRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Crate/ProcessOpenCrateRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The instant variant uses its own TInstantOpenCrateRecipeRequest but the same reply type, so
    /// a single result handler serves both crate classes.
    /// </summary>
    public class ProcessInstantOpenCrateRecipe : Request<TInstantOpenCrateRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// Hands the request and callbacks to the base unchanged.
        /// </summary>
        public ProcessInstantOpenCrateRecipe(TInstantOpenCrateRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Crate/ProcessInstantOpenCrateRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
