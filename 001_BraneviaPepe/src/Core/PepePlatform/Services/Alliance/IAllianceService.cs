using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Service.Alliance.Crate;

namespace Branevia.Pepe.Core.PepePlatform.Services.Alliance
{
    /// <summary>
    /// Defines a service to handle calls to the server and logic regarding alliances.
    /// </summary>
    public abstract class IAllianceService : IClientSubService
    {
        /// <summary>
        /// Subclasses receive the parent ClientServices, which the online implementation uses to
        /// reach the player inventory.
        /// </summary>
        public IAllianceService(ClientServices pParent) : base(pParent)
        {
        }

        /// <summary>
        /// Request to Ninja to create an alliance.
        /// </summary>
        public abstract void CreateAlliance(string allianceId, string recipeId, string allianceName,
            string allianceMessage, string flagSourceId, string flagPaletteId, int minimumLevel, int minTrophyCount,
            Action successCallback);

        /// <summary>
        /// Request to Ninja recommended alliances (used when there is no search)
        /// </summary>
        public abstract void GetRecommendedAlliances(Action<List<SearchAllianceResult>> successCallback);

        /// <summary>
        /// Requests to join the alliance.
        /// </summary>
        public abstract void JoinAlliance(string allianceId, Action successCallback);

        /// <summary>
        /// Requests to leave or disband the alliance of the player.
        /// </summary>
        public abstract void LeaveDisbandAlliance(Action successCallback);

        /// <summary>
        /// Searches alliances by free text query; results arrive through the callback as a list.
        /// </summary>
        public abstract void DoSearchAlliances(string query, Action<List<SearchAllianceResult>> successCallback);

        /// <summary>
        /// Claims an alliance crate event reward; the callback receives the dropped items, and an
        /// empty list on failure in the online implementation.
        /// </summary>
        public abstract void ClaimActivityReward(string playerEventId, Action<List<GIItemDropEntity>> callback);

        /// <summary>
        /// Removes a member by id; a member that is already gone is reported as success.
        /// </summary>
        public abstract void KickAlliance(string memberToKickId, Action successCallback);
    }
}
