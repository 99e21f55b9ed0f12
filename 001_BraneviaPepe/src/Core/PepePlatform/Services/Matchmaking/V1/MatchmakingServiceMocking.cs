/*
 * Offline matchmaking service whose every operation completes at once, on the caller's thread, by
 * passing null to the success callback; no error callback is ever invoked. Callers must therefore
 * handle null results for searches, raids, revenge and raid endings alike. Initialize does
 * nothing.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Common.Model.Response;
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Services.Matchmaking.V1
{
    public class MatchmakingServiceMocking : BaseMatchmakingService
    {
        public MatchmakingServiceMocking(ClientServices pParent) : base(pParent)
        {
        }

        public override void Initialize()
        {
        }

        public override void SearchMatch(Action<MatchmakingSearchResult> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            // The callback is invoked without a null check, so a null successCallback throws
            // NullReferenceException here and in each method below.
            successCallback(null);
        }

        public override void RefreshMatches(Action<MatchmakingSearchResult> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            successCallback(null);
        }
        public override void StartPlayerRaid(string playerId, string playerCrateId, Action<PlayerItemRaid> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            successCallback(null);
        }

        public override void StartNpmtRaid(int npmtIndex, Action<PlayerItemRaid> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            successCallback(null);
        }

        public override void GetRevengeInfo(string playerRevengeId, Action<RevengeInfoResult> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            successCallback(null);
        }

        public override void StartRevenge(string playerRevengeId, Action<StartRevengeResult> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            successCallback(null);
        }

        /// <summary>
        /// Victory, star count and attacker ids are ignored; the result is null whatever is passed.
        /// </summary>
        public override void PlayerRaidAttack(string playerRaidId, bool victory, int starCount, IEnumerable<string> attackerIds, Action<RaidAttackResult> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            successCallback(null);
        }

        public override void NpmtRaidAttack(string npmtRaidId, bool victory, int starCount, IEnumerable<string> attackerIds, Action<RaidAttackResult> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            successCallback(null);
        }

        public override void EndPlayerRaid(string playerRaidId, string playerBankId, bool openCrate, IEnumerable<string> bankDefenders, Action<EndRaidResult> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            successCallback(null);
        }

        public override void EndNpmtRaid(string npmtRaidId, string playerBankId, bool openCrate, IEnumerable<string> bankDefenders, Action<EndRaidResult> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            successCallback(null);
        }

        /// <summary>
        /// Errors are turned into the default of T, which is null for reference types, and
        /// delivered to the same callback, so a caller sees no difference between a failure and an
        /// empty result.
        /// </summary>
        public override void OnResponseError<T>(ErrorResponse errorResponse, Action<T> callback)
        {
            callback(default(T));
        }

    }
}
