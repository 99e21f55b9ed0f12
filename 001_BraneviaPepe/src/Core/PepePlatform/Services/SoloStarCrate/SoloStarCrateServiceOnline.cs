/*
 * Talks to the platform's solo crate endpoints to claim a reward tier and to fetch the crate
 * status, which the client reads through CurrentSoloStarCrateInfo. A claim puts the tier into
 * _claimedTiers before sending. On success it updates the inventory cache, dispatches leaderboard
 * deltas, starts a status refresh carrying the tier id, and then hands the converted drops to the
 * caller. The tier leaves _claimedTiers when the claim fails or when that refresh returns, so the
 * same tier cannot be claimed twice meanwhile. Both request kinds send failures through
 * OnErrorResponse.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.SoloStarCrate.Model;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Request;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.SoloCrate;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.SoloCrate;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.SoloStarCrate
{
    public class SoloStarCrateServiceOnline : ISoloStarCrateService
    {
        /// <summary>
        /// True from the start of a status request until its response is handled, on both the
        /// success and the error path.
        /// </summary>
        private bool _isRunningGetSoloStarCrateInfo;

        private SoloStarCrateInfo _currentSoloStarCrateInfo;
        /// <summary>
        /// Tier ids with a claim or a post-claim refresh still pending; repeat claims for these are
        /// rejected. Cleared entirely once the fetched state is Completed.
        /// </summary>
        private List<string> _claimedTiers = new List<string>();

        public SoloStarCrateServiceOnline(ClientServices pParent) : base(pParent)
        {

        }


        public override SoloStarCrateInfo CurrentSoloStarCrateInfo
        {
            get { return _currentSoloStarCrateInfo; }
        }

        public override bool IsRunningGetSoloStarCrateInfo
        {
            get { return _isRunningGetSoloStarCrateInfo; }
        }


        public override void Initialize()
        {
            Status = EStatus.Ready;
        }

        public override void AfterInitialize()
        {

        }

        /// <summary>
        /// A repeat while the id is still in _claimedTiers calls errorCallback with an empty key
        /// and sends nothing. Otherwise the id is recorded before sending, so a second claim before
        /// the response arrives is rejected.
        /// </summary>
        public override void ClaimClaimSoloStarCrate(string tierId, Action<List<GIItemDropEntity>> sucessCallback, Action<string> errorCallback)
        {
            if (_claimedTiers.Contains(tierId))
            {
                errorCallback(string.Empty);
                return;
            }

            _claimedTiers.Add(tierId);

            ClaimSoloCrate request = new ClaimSoloCrate(
                new TClaimSoloCrateTierRequest()
                {
                    TierId = tierId
                },
                null,
                errorReponse =>
                {
                    OnClaimErrorResponse("SoloStarCrateServiceOnline.Claim()",
                        errorReponse,
                        tierId,
                        errorCallback);
                },
                parsedServiceResponse =>
                {
                    OnClaimSuccess(parsedServiceResponse, tierId, sucessCallback);
                }
            );

            PepePlatformFacade.Instance().MakeRequest(request);
        }

        /// <summary>
        /// The inventory cache and leaderboard deltas are applied, and the status refresh is
        /// started, before successCallback receives the drops. successCallback may be null.
        /// </summary>
        private void OnClaimSuccess(ParsedServiceResponse<TClaimSoloCrateTierResponse> parsedResponse, string claimedTierId, Action<List<GIItemDropEntity>> successCallback)
        {
            _parent.Get<IPlayerInventory>().CacheUpdateCallback(parsedResponse);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedResponse.EventLeaderboardsDeltas);

            // Passing the tier id keeps it in _claimedTiers until this refresh answers, instead of
            // releasing it as soon as the claim succeeds.
            GetSoloStarCrateInfoInternal(claimedTierId);

            List<GIItemDropEntity> convertedDrops = GIItemDropEntity.ConvertListFromTItemDrop(parsedResponse.ServiceResponse.DroppedItems);

            if (successCallback != null)
            {
                successCallback(convertedDrops);
            }
        }

        public override void GetSoloStarCrateInfo()
        {
            GetSoloStarCrateInfoInternal();
        }

        /// <summary>
        /// A plain refresh passes an empty id, so the Remove calls in both handlers normally find
        /// nothing to release.
        /// </summary>
        private void GetSoloStarCrateInfoInternal(string claimedTierId = "")
        {
            _isRunningGetSoloStarCrateInfo = true;

            if (OnGetSoloStarCrateInfoStart != null)
            {
                OnGetSoloStarCrateInfoStart();
            }

            GetSoloCrateInfo request = new GetSoloCrateInfo(
                null,
                null,
                errorResponse =>
                {
                    // No errorCallback is passed. A mapped custom error is therefore only logged,
                    // and any other error goes to NotifyCriticalError.
                    _claimedTiers.Remove(claimedTierId);
                    _isRunningGetSoloStarCrateInfo = false;
                    OnErrorResponse("SoloStarCrateServiceOnline.GetSoloStarCrateInfo()",
                        errorResponse
                    );
                },
                parsedServiceResponse =>
                {
                    _claimedTiers.Remove(claimedTierId);
                    OnGetSoloStarCrateInfoRequestSuccess(parsedServiceResponse);
                }
            );

            PepePlatformFacade.Instance().MakeRequest(request);
        }

        private void OnGetSoloStarCrateInfoRequestSuccess(ParsedServiceResponse<TGetSoloCrateStatusResponse> parsedServiceResponse)
        {
            SoloStarCrateInfo info = new SoloStarCrateInfo(parsedServiceResponse.ServiceResponse);

            // A Completed state drops every tier lock, including those whose requests are still
            // pending.
            if (info.CurrentState == ESoloStarCrateFeatureState.Completed)
            {
                _claimedTiers.Clear();
            }

            // Info is stored and the flag cleared before the success event fires. Handlers
            // therefore read the new CurrentSoloStarCrateInfo and see
            // IsRunningGetSoloStarCrateInfo as false.
            _currentSoloStarCrateInfo = info;
            _isRunningGetSoloStarCrateInfo = false;

            if (OnGetSoloStarCrateInfoRequestSucess != null)
            {
                OnGetSoloStarCrateInfoRequestSucess();
            }
        }

        /// <summary>
        /// Releases the tier so it can be claimed again, then appends the tier id to the logged
        /// details before the shared handling.
        /// </summary>
        protected void OnClaimErrorResponse(string requestMethodName,
                                            ErrorResponse errorResponse,
                                            string tierId,
                                            Action<string> errorCallback)
        {
            _claimedTiers.Remove(tierId);

            string errorDetails = string.Format(" | [OnClaimErrorResponse()] Claim failed! Tier ID = {0}",
                tierId);

            OnErrorResponse(requestMethodName, errorResponse, errorDetails, errorCallback);
        }

        /// <summary>
        /// Logs the failure, then resolves a message key. Each of the seven listed types maps to
        /// its lowercased name plus "_message", e.g. SOLO_CRATE_ERROR_DROPPING_ITEMS gives
        /// "solo_crate_error_dropping_items_message". Any other or missing custom error gives an
        /// empty key.
        /// </summary>
        private void OnErrorResponse(string requestMethodName,
                                       ErrorResponse errorResponse,
                                       string errorDetails = "",
                                       Action<string> errorCallback = null)
        {

            string log = string.Format("[OnErrorResponse()] [{0}] errorResponse.customError = {1} | errorResponse.Code = {2}" + errorDetails,
                requestMethodName,
                errorResponse.customError,
                errorResponse.Code);


            string customErrorMessageKey = string.Empty;

            Debug.LogErrorFormat(log);

            if (errorResponse.customError != null)
            {
                switch (errorResponse.customError.Type)
                {
                    case TECustomErrorType.SOLO_CRATE_ERROR_RETRIEVING_SOLO_CRATE_EXCEPTION:
                    case TECustomErrorType.SOLO_CRATE_ERROR_CONVERSION_PRODUCT_NOT_FOUND:
                    case TECustomErrorType.SOLO_CRATE_ERROR_CONVERTING_DROP_AMOUNT:
                    case TECustomErrorType.SOLO_CRATE_ERROR_CONVERTING_DROP_CHANCE:
                    case TECustomErrorType.SOLO_CRATE_ERROR_CONSUMING_PRODUCT_ITEMS:
                    case TECustomErrorType.SOLO_CRATE_ERROR_DROPPING_ITEMS:
                    case TECustomErrorType.SOLO_CRATE_ERROR_REWARDING_PRODUCT_ITEMS:
                        customErrorMessageKey = errorResponse.customError.Type.ToString().ToLower() + "_message";
                        break;
                }
            }

            // The callback receives the key even when it is empty, and it is called before any
            // critical-error notification.
            if (errorCallback != null)
            {
                errorCallback(customErrorMessageKey);
            }

            // A mapped custom error ends here. Only unmapped errors reach the service error
            // factory and NotifyCriticalError under the SoloStarCrate group.
            if (!string.IsNullOrEmpty(customErrorMessageKey))
            {
                return;
            }

            BaseServiceError serviceError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.SoloStarCrate, errorResponse);
            NotifyCriticalError(serviceError);
        }
    }
}
