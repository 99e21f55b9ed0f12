// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Placeable.Building;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Recipe.Placeable.Building
{
    /// <summary>
    /// Acquiring a building sends a TAcquireBuildingRecipeRequest and receives the shared
    /// TProcessRecipeResponse.
    /// </summary>
    public class ProcessAcquireBuildingRecipe : Request<TAcquireBuildingRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// Passes the request and the optional callbacks to the base.
        /// </summary>
        public ProcessAcquireBuildingRecipe(TAcquireBuildingRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Placeable/Building/ProcessAcquireBuildingRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Upgrading uses a separate TUpgradeBuildingRecipeRequest, though its reply type matches
    /// acquisition, so one handler can process both.
    /// </summary>
    public class ProcessUpgradeBuildingRecipe : Request<TUpgradeBuildingRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required, and the callbacks default to null.
        /// </summary>
        public ProcessUpgradeBuildingRecipe(TUpgradeBuildingRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Placeable/Building/ProcessUpgradeBuildingRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
