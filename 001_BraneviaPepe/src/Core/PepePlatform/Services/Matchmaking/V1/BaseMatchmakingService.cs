/*
 * Declares the contract for matchmaking clients: searching and refreshing opponents, starting and
 * ending raids, and looking up and starting revenge. Each operation is asynchronous, reporting
 * success through a typed callback and failure through an ErrorResponse callback, often optional.
 * Subclasses supply every operation, including pausing and resuming error notifications, and set
 * IsInRaid, which other code can only read.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Model;
using Pepe.Client.Services.Common.Model.Response;

namespace Branevia.Pepe.Core.PepePlatform.Services.Matchmaking.V1
{
    public abstract class BaseMatchmakingService : IClientSubService, IMatchmakingService
    {
        public abstract void SearchMatch(Action<MatchmakingSearchResult> successCallback, Action<ErrorResponse> errorCallback = null);

        public abstract void RefreshMatches(Action<MatchmakingSearchResult> successCallback, Action<ErrorResponse> errorCallback = null);

        public abstract void StartPlayerRaid(MatchmakingEntry target,
            Action<PlayerItemRaid, int> action, Action<ErrorResponse> errorCallback);

        /// <summary>
        /// The two power maps are optional and default to null.
        /// </summary>
        public abstract void EndPlayerRaid(string playerRaidId, BattleInstance endedBattleInstance, bool victory,
            int starCount, List<string> attackerPlayerItemIds, Action<EndRaidResult> successCallback,
            Action<ErrorResponse> errorCallback = null,
            Dictionary<string, int> getAttackersPowerMap = null,
            Dictionary<string, int> getDefendersPowerMap = null);

        /// <summary>
        /// notifyError defaults to true; the type parameter is limited to reference types.
        /// </summary>
        public abstract void OnResponseError<T>(ErrorResponse errorResponse, Action<T> callback, bool notifyError = true) where T : class;

        public abstract void GetRevengeInfo(string cratePlayerId, Action<RevengeInfoResult> successCallback,
            Action<ErrorResponse> errorCallback = null);

        public abstract void StartRevenge(string targetId, string sharedCrateId,
            Action<StartRevengeResult> onResponse, Action<ErrorResponse> onError);

        /// <summary>
        /// Passes the owning ClientServices up to the base constructor.
        /// </summary>
        protected BaseMatchmakingService(ClientServices pParent) : base(pParent)
        {
        }

        public abstract void PauseErrorNotification();

        public abstract void ResumeErrorNotification();

        /// <summary>
        /// Only subclasses can change this flag.
        /// </summary>
        public bool IsInRaid { get; protected set; }
    }
}
