// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Player;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Recipe.Player
{
    /// <summary>
    /// Raises the player level through a TUpgradePlayerLevelRecipeRequest and receives the shared
    /// TProcessRecipeResponse.
    /// </summary>
    public class ProcessUpgradePlayerLevelRecipe : Request<TUpgradePlayerLevelRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required; the three callbacks are optional.
        /// </summary>
        public ProcessUpgradePlayerLevelRecipe(TUpgradePlayerLevelRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Player/ProcessUpgradePlayerLevelRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
