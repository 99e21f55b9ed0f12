/*
 * Asynchronous matchmaking: a search or refresh yields a MatchmakingSearchResult, StartPlayerRaid
 * takes a MatchmakingEntry and reports a PlayerItemRaid with an int, and EndPlayerRaid reports the
 * finished battle by raid id. Revenge calls look up info for a crate player and start an attack on
 * a target with a shared crate id. Most calls report through a success callback and an
 * ErrorResponse callback that defaults to null.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Pepe.Client.Services.Common.Model.Response;

namespace Branevia.Pepe.Core.PepePlatform.Services.Matchmaking.V1
{
    public interface IMatchmakingService
    {
        bool IsInRaid { get; }
        void SearchMatch(Action<MatchmakingSearchResult> successCallback, Action<ErrorResponse> errorCallback = null);
        void RefreshMatches(Action<MatchmakingSearchResult> successCallback, Action<ErrorResponse> errorCallback = null);
        void StartPlayerRaid(MatchmakingEntry target, Action<PlayerItemRaid, int> successCallback, Action<ErrorResponse> errorCallback);
        /// <summary>
        /// Reports the outcome: victory flag, star count and attacker item ids are required, while
        /// both power maps keyed by string may be left null.
        /// </summary>
        void EndPlayerRaid(string playerRaidId, BattleInstance endedBattleInstance, bool victory, int starCount, List<string> attackerPlayerItemIds, Action<EndRaidResult> successCallback, Action<ErrorResponse> errorCallback = null, Dictionary<string, int> getAttackersPowerMap = null, Dictionary<string, int> getDefendersPowerMap = null);
        void GetRevengeInfo(string cratePlayerId, Action<RevengeInfoResult> successCallback, Action<ErrorResponse> errorCallback = null);
        void StartRevenge(string targetId, string sharedCrateId, Action<StartRevengeResult> onResponse, Action<ErrorResponse> onError);
        /// <summary>
        /// Error handler generic over a reference-typed callback; notifyError defaults to true.
        /// </summary>
        void OnResponseError<T>(ErrorResponse errorResponse, Action<T> callback, bool notifyError = true) where T : class;
        void PauseErrorNotification();
        void ResumeErrorNotification();
    }
}
