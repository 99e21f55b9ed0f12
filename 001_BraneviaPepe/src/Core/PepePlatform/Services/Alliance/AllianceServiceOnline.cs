/*
 * Sends the player's alliance actions to the server: create, recommended list, search, join, leave
 * or disband, kick, and crate reward claim. Each public method builds a request object with a
 * payload and handlers, then passes it to PepePlatformFacade.Instance().MakeRequest. Most
 * successes go through HandleResponse, which refreshes the player inventory cache before invoking
 * the caller's callback. Most failures go through HandleErrorResponse, which turns them into an
 * alliance critical error; kick and claim handle some errors themselves. Initialize records its
 * own duration for AfterInitialize to report, so Initialize has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.PlayerBattleRecord;
using Pepe.Client.Services.Service.Alliance;
using Pepe.Client.Services.Service.Alliance.Crate;
using Pepe.Client.Services.Service.Recipe.Alliance;
using Pepe.Client.Services.Transport.Alliance;
using Pepe.Client.Services.Transport.Alliance.crate;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.PlayerBattleRecord;
using Pepe.Client.Services.Transport.Recipe.Alliance;
using Thrift.Protocol;
using UnityEngine;
using TSearchAlliance = Pepe.Client.Services.Transport.Alliance.TSearchAlliance;

namespace Branevia.Pepe.Core.PepePlatform.Services.Alliance
{
    /// <summary>
    /// Defines an online implementation of the <see cref="IAllianceService"/>.
    /// </summary>
    public class AllianceServiceOnline : IAllianceService
    {
        /// <summary>
        /// Duration of Initialize, reported by AfterInitialize; it stays at the default zero if
        /// AfterInitialize runs without a prior Initialize.
        /// </summary>
        private TimeSpan _initializeTime;

        #region IAllianceService implementation

        public AllianceServiceOnline(ClientServices pParent) : base(pParent)
        {
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public override void Initialize()
        {
            // Only the status assignment is timed between the two DateTime.Now reads, so the
            // measured duration is close to zero.
            var initializeTime = DateTime.Now;

            Status = EStatus.Ready;

            _initializeTime = DateTime.Now - initializeTime;
        }

        /// <summary>
        /// It performs the after initialization.
        /// </summary>
        public override void AfterInitialize()
        {
            // Success is reported unconditionally. The last argument is DateTime.Now.Millisecond,
            // the millisecond component (0–999) of the current time, not a full timestamp.
            AnalyticsInitComplete = true;
            AnalyticsInitSuccess = true;
            AnalyticsManager.Instance.AddAllianceServiceInitialization(
                AnalyticsInitSuccess,
                (long)_initializeTime.TotalMilliseconds,
                DateTime.Now.Millisecond
            );
        }

        /// <summary>
        /// Request to Ninja to create an alliance.
        /// </summary>
        /// <param name="allianceName">Alliance name.</param>
        /// <param name="allianceMessage">Alliance description.</param>
        public override void CreateAlliance(string allianceId, string recipeId, string allianceName,
            string allianceMessage, string flagSourceId, string flagPaletteId, int minimumLevel, int minTrophyCount,
            Action successCallback)
        {
            // allianceMessage is sent as AllianceDescription, and the flag ids are sent as Source
            // and Palette. successCallback runs only after HandleResponse has updated the
            // inventory cache.
            ProcessCreateAllianceRecipe createAllianceRecipe = new ProcessCreateAllianceRecipe
            (
                new TCreateAllianceRecipeRequest()
                {
                    AllianceId = allianceId,
                    RecipeId = recipeId,
                    AllianceName = allianceName,
                    AllianceDescription = allianceMessage,
                    MinimumLevel = minimumLevel,
                    MinimumTrophyCount = minTrophyCount,
                    Source = flagSourceId,
                    Palette = flagPaletteId
                },
                null,
                HandleErrorResponse,
                parsedResponse => HandleResponse(parsedResponse, successCallback)
            );
            PepePlatformFacade.Instance().MakeRequest(createAllianceRecipe);
        }

        /// <summary>
        /// Request to Ninja recommended alliances (used when there is no search)
        /// </summary>
        public override void GetRecommendedAlliances(Action<List<SearchAllianceResult>> successCallback)
        {
            // No payload is sent; the reply is unpacked by HandleSearchResponse, just like a typed
            // search.
            ListRecommendedAlliances as2recommendedAlliances = new ListRecommendedAlliances(null, null,
                HandleErrorResponse, parsedResponse => { HandleSearchResponse(parsedResponse, successCallback); });
            PepePlatformFacade.Instance().MakeRequest(as2recommendedAlliances);
        }

        /// <summary>
        /// Does the search of the alliances.
        /// </summary>
        /// <param name="query">Query.</param>
        public override void DoSearchAlliances(string query, Action<List<SearchAllianceResult>> successCallback)
        {
            SearchAlliances allianceSearchAlliances = new SearchAlliances(
                new TSearchAllianceRequest {Query = query},
                null, HandleErrorResponse,
                parsedResponse => { HandleSearchResponse(parsedResponse, successCallback); }
            );
            PepePlatformFacade.Instance().MakeRequest(allianceSearchAlliances);
        }

        public override void JoinAlliance(string allianceId, Action successCallback)
        {
            // The alliance id is the only payload; failures go through the generic alliance error
            // path.
            JoinAlliance joinAllianceRequest = new JoinAlliance(
                new TJoinAllianceRequest {AllianceId = allianceId},
                null,
                HandleErrorResponse,
                parsedResponse => HandleResponse(parsedResponse, successCallback)
            );

            PepePlatformFacade.Instance().MakeRequest(joinAllianceRequest);
        }

        /// <summary>
        /// Leaves the alliance.
        /// </summary>
        public override void LeaveDisbandAlliance(Action successCallback)
        {
            // No payload is sent, so the request names neither the alliance nor the choice between
            // leaving and disbanding.
            LeaveAlliance leaveAllianceRequest = new LeaveAlliance(
                null,
                null,
                HandleErrorResponse,
                parsedResponse => HandleResponse(parsedResponse, successCallback)
            );

            PepePlatformFacade.Instance().MakeRequest(leaveAllianceRequest);
        }

        public override void KickAlliance(string memberToKickId, Action successCallback)
        {
            // Failures are routed to KickOutErrorHandler, so some errors can still count as
            // success.
            KickPlayer kickPlayerRequest = new KickPlayer(
                new TKickMemberAllianceRequest()
                {
                    MemberToKickId = memberToKickId,
                },
                null,
                error => KickOutErrorHandler(error, successCallback),
                parsedResponse => HandleResponse(parsedResponse, successCallback)
            );

            PepePlatformFacade.Instance().MakeRequest(kickPlayerRequest);
        }

        /// <summary>
        /// Custom error code 299 with type ALLIANCE_PLAYER_NOT_FOUND is treated as a successful
        /// kick, and the callback runs without an inventory cache update. Any other error takes the
        /// generic critical path. Because &amp;&amp; short-circuits, customError is read only when
        /// the code is 299.
        /// </summary>
        private void KickOutErrorHandler(ErrorResponse error, Action successCallback)
        {
            if (error.Code == 299 && error.customError.Type == global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_PLAYER_NOT_FOUND)
            {
                successCallback?.Invoke();
            }
            else
            {
                HandleErrorResponse(error);
            }
        }

        /// <summary>
        /// The inventory cache is updated before the callback, so callers observe refreshed
        /// inventory. The callback is optional; search results pass null here and deliver their
        /// list separately.
        /// </summary>
        private void HandleResponse(ParsedServiceResponse parsedResponse, Action callback = null)
        {
            _parent.Get<IPlayerInventory>().CacheUpdateCallback(parsedResponse);
            callback?.Invoke();
        }

        private void HandleSearchResponse(ParsedServiceResponse<TListSearchAlliancesResponse> parsedResponse,
            Action<List<SearchAllianceResult>> callback)
        {
            HandleResponse(parsedResponse);
            // Each transport entry is wrapped in a SearchAllianceResult, keeping the server's
            // order; an empty server list yields an empty list.
            callback?.Invoke(parsedResponse.ServiceResponse.SearchedAllianceList.Select(i => new SearchAllianceResult(i))
                .ToList());
        }

        private void HandleErrorResponse(ErrorResponse errorResponse)
        {
            // The error is classified under the Alliance group by the shared factory before being
            // raised as a critical error.
            BaseServiceError serviceError = ServiceErrorFactory.Instance.GetServiceError(
                EServiceErrorGroup.Alliance,
                errorResponse);

            NotifyCriticalError(serviceError);
        }

        public override void ClaimActivityReward(string playerEventId, Action<List<GIItemDropEntity>> callback)
        {
            // Unlike the other requests, a failure here is not raised as a critical error. The
            // caller gets an empty drop list, so failure and "no drops" look the same to the
            // callback.
            ClaimAllianceCrate as2claim = new ClaimAllianceCrate(
                new TClaimAllianceCrateRequest
                {
                    PlayerAllianceCrateEventId = playerEventId
                },
                null,
                error =>
                {
                    // The custom error type is added only for code 299, the one case where the
                    // code reads customError.
                    Debug.LogError(
                        $"error {error.Code} {((error.Code == 299) ? error.customError.Type.ToString() : string.Empty)}");
                    callback?.Invoke(new List<GIItemDropEntity>());
                },
                parsedResponse =>
                {
                    // Here the callback runs before the inventory cache update, which is the
                    // reverse of the order used in HandleResponse.
                    callback?.Invoke(parsedResponse.ServiceResponse.ItemDrops.Select(p => new GIItemDropEntity(p))
                        .ToList());
                    _parent.Get<IPlayerInventory>().CacheUpdateCallback(parsedResponse);
                }
            );
            PepePlatformFacade.Instance().MakeRequest(as2claim);
        }

        #endregion
    }
}
