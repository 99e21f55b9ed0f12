// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Consumable.Potion;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Recipe.Consumable.Potion
{
    /// <summary>
    /// Consumes a potion through a TConsumePotionRecipeRequest, and the result comes back as the
    /// shared TProcessRecipeResponse.
    /// </summary>
    public class ProcessConsumePotionRecipe : Request<TConsumePotionRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// Passes the request and the optional callbacks to the base unchanged.
        /// </summary>
        public ProcessConsumePotionRecipe(TConsumePotionRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Consumable/Potion/ProcessConsumePotionRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Uses the same request type and reply type as ProcessConsumePotionRecipe, so only the route
    /// differs. The constructor takes no multiplier argument, so anything of that kind must travel
    /// inside the shared request type.
    /// </summary>
    public class ProcessConsumePotionRecipeWithMultiplier : Request<TConsumePotionRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// The same request object type works for both potion classes.
        /// </summary>
        public ProcessConsumePotionRecipeWithMultiplier(TConsumePotionRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Consumable/Potion/ProcessConsumePotionRecipeWithMultiplier", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
