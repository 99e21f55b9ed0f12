// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Character;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Recipe.Character
{
    /// <summary>
    /// Decodes to the shared TProcessRecipeResponse, so unlock results can be handled like other
    /// recipe results.
    /// </summary>
    public class ProcessUnlockCharacterRecipe : Request<TUnlockCharacterRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// Passes the TUnlockCharacterRecipeRequest and the optional callbacks to the base.
        /// </summary>
        public ProcessUnlockCharacterRecipe(TUnlockCharacterRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Character/ProcessUnlockCharacterRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The only character recipe here with its own reply type,
    /// TUpgradeCharacterLevelRecipeResponse. A callback typed for TProcessRecipeResponse therefore
    /// cannot be passed to this constructor.
    /// </summary>
    public class ProcessUpgradeCharacterLevelRecipe : Request<TUpgradeCharacterLevelRecipeRequest, TUpgradeCharacterLevelRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required, and the callbacks stay optional.
        /// </summary>
        public ProcessUpgradeCharacterLevelRecipe(TUpgradeCharacterLevelRecipeRequest request, Action<TUpgradeCharacterLevelRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TUpgradeCharacterLevelRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Character/ProcessUpgradeCharacterLevelRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Quality upgrades go back to the shared TProcessRecipeResponse reply, unlike level upgrades.
    /// </summary>
    public class ProcessUpgradeCharacterQualityRecipe : Request<TUpgradeCharacterQualityRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// Hands the TUpgradeCharacterQualityRecipeRequest to the base untouched.
        /// </summary>
        public ProcessUpgradeCharacterQualityRecipe(TUpgradeCharacterQualityRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Character/ProcessUpgradeCharacterQualityRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Evolution upgrades also reply with TProcessRecipeResponse, and only the request type and
    /// route separate them from quality upgrades.
    /// </summary>
    public class ProcessUpgradeCharacterEvolutionRecipe : Request<TUpgradeCharacterEvolutionRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required; the callbacks default to null.
        /// </summary>
        public ProcessUpgradeCharacterEvolutionRecipe(TUpgradeCharacterEvolutionRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Character/ProcessUpgradeCharacterEvolutionRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
