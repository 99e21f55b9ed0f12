// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Recipe.Gacha;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Recipe.Gacha
{
    /// <summary>
    /// The gacha recipe does not use the shared TProcessRecipeResponse. It decodes into its own
    /// TOpenGachaRecipeResponse, and Transport.Recipe is not imported here.
    /// </summary>
    public class ProcessOpenGachaRecipe : Request<TOpenGachaRecipeRequest, TOpenGachaRecipeResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required, and the callbacks default to null.
        /// </summary>
        public ProcessOpenGachaRecipe(TOpenGachaRecipeRequest request, Action<TOpenGachaRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TOpenGachaRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("Recipe/Gacha/ProcessOpenGachaRecipe", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
