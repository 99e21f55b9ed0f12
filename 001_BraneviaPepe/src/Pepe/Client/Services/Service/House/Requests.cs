// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.House;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Placeable.Building;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.House
{
    /// <summary>
    /// Wraps two House server calls on the generic Request base. AcquireHouse sends a
    /// TAcquireBuildingRecipeRequest and returns a TProcessRecipeResponse from the recipe transport
    /// types. UpdatePlayerHousePosition declares TUpdatePlayerHousePositionRequest as its body
    /// type, but its constructor accepts no request object.
    /// </summary>
    public class AcquireHouse : Request<TAcquireBuildingRecipeRequest, TProcessRecipeResponse, ErrorResponse>
    {
        public AcquireHouse(TAcquireBuildingRecipeRequest request, Action<TProcessRecipeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TProcessRecipeResponse>> successParsedServiceResponseCallback = null)
            : base("House/AcquireHouse", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class UpdatePlayerHousePosition : Request<TUpdatePlayerHousePositionRequest, TBase, ErrorResponse>
    {
        /// <summary>
        /// The base receives default(TUpdatePlayerHousePositionRequest) where other constructors
        /// pass the caller's request, and success is typed only as TBase.
        /// </summary>
        public UpdatePlayerHousePosition(Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("House/UpdatePlayerHousePosition", default(TUpdatePlayerHousePositionRequest), successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
