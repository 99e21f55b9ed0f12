/*
 * Implements the online player-profile operations by building service-call objects, sending them
 * through PepePlatformFacade, and turning their responses into callbacks and cached client state.
 * Profile reads turn the profile's title ID into display text through TitlesMap, which
 * InitializeTitlesMap must have built beforehand. Name-change limits are cached in _nameConfig.
 * Two requests fill it, game name config first and then player name status. A DataModelUpdated
 * message clears it, and a successful paid rename updates it in place. Failed title, name-config
 * and rename calls go through DispatchCriticalError, which runs the caller's error callback and
 * then raises a PlayerProfile service error; failed profile reads only run the error callback.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Name;
using Pepe.Client.Services.Service.PlayerProfile;
using Pepe.Client.Services.Service.Title;
using Pepe.Client.Services.Transport.Account.Player.V1;
using Pepe.Client.Services.Transport.Data.Game.Config.Name;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Name;
using Pepe.Client.Services.Transport.PlayerProfileRequest;
using Pepe.Client.Services.Transport.PlayerProfileResponse;
using Pepe.Client.Services.Transport.Title;
using Thrift.Protocol;

namespace Branevia.Pepe.Core.PepePlatform.Services.PlayerProfile
{
    public class PlayerProfileServiceOnline : BasePlayerProfileService
    {
        /// <summary>
        /// Cached name-change limits; null means the next GetPlayerNameConfig call fetches them
        /// from the server.
        /// </summary>
        private PlayerNameConfig _nameConfig;

        public PlayerProfileServiceOnline(ClientServices pParent)
            : base(pParent)
        {
            
        }

        public override void Initialize()
        {
            // The service is marked ready at once and the cache starts empty; the listener added
            // here is removed again in Dispose so the router stops calling into a disposed
            // service.
            Status = EStatus.Ready;
            _nameConfig = null;
            MessageRouter.AddListener<DataModelUpdated>(OnDataModelUpdated);
        }

        public override void Dispose()
        {
            base.Dispose();
            MessageRouter.RemoveListener<DataModelUpdated>(OnDataModelUpdated);
        }

        private void OnDataModelUpdated(DataModelUpdated obj)
        {
            // Dropping the cache forces the next GetPlayerNameConfig call to refetch, so changed
            // game data is picked up.
            _nameConfig = null;
        }

        public override void AfterInitialize()
        {
        }

        public override void GetPlayerProfileData(Action<PlayerProfileData> successCallback, Action errorCallback)
        {
            // A failed profile read only runs the caller's error callback and raises no critical
            // error, unlike the other requests in this class.
            var serviceCall = new GetMyProfile(response =>
                { SetupProfileAndDispatch(response, successCallback); },
                errorResponse => { OnGetProfileError(errorResponse, errorCallback); });

            PepePlatformFacade.Instance().MakeRequest(serviceCall);
        }

        public override void GetOtherPlayerProfileData(string id, Action<PlayerProfileData> successCallback,
            Action errorCallback)
        {
            var serviceCall = new GetPlayerProfile(new TPlayerProfileRequest()
                {
                    PlayerIdentifier = id
                },
                response => { SetupProfileAndDispatch(response, successCallback); },
                errorResponse => { OnGetProfileError(errorResponse, errorCallback); });

            PepePlatformFacade.Instance().MakeRequest(serviceCall);
        }

        public override void ChangeTitle(string playerId, string titleId, Action successCallback, Action errorCallback)
        {
            // A null or empty titleId means removing the current title, which is done by a
            // separate disable request.
            if (!string.IsNullOrEmpty(titleId))
            {
                ChangeToNewTitle(playerId, titleId, successCallback, errorCallback);
            }
            else
            {
                ChangeToDefaultTitle(successCallback, errorCallback);
            }
        }

        public override void GetPlayerNameConfig(PlayerNameConfigDelegate callback, Action errorCallback)
        {
            if (_nameConfig != null)
            {
                var currentTimeStamp = ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime();

                // The cached value is reused when the player has made no name changes, when server
                // time is still before the reset time, or when there is no reset period; otherwise
                // the server may have reset the count, so it is fetched again. For example, with 2
                // changes, ResetPeriod 100, TimeToReset 5000 and server time 6000, none of the
                // conditions hold and a new request is made.
                if (_nameConfig.CurrentNameChanges == 0 || currentTimeStamp < _nameConfig.TimeToReset ||
                    _nameConfig.ResetPeriod == 0)
                {
                    callback.Invoke(_nameConfig);
                    return;
                }
            }

            // The name config needs two requests in sequence: the game-wide rules first, then this
            // player's status, combined in UpdateCurrentNameChanges.
            var serviceCall = new GameNameConfig(data => OnGetNameConfig(data, callback, errorCallback),
                error => { DispatchCriticalError(error, errorCallback); });
            
            PepePlatformFacade.Instance().MakeRequest(serviceCall);
        }

        private void OnGetNameConfig(TGameNameConfig gameNameConfig, PlayerNameConfigDelegate callback,
            Action errorCallback)
        {
            var serviceCall = new GetPlayerNameStatus(data => UpdateCurrentNameChanges(gameNameConfig, data, callback),
                error => { DispatchCriticalError(error, errorCallback); });

            PepePlatformFacade.Instance().MakeRequest(serviceCall);
        }

        private void UpdateCurrentNameChanges(TGameNameConfig gameNameConfig, TGetPlayerNameStatusResponse data,
            PlayerNameConfigDelegate callback)
        {
            // Replaces the cache with a config built from both responses; the callback receives
            // the same instance that is cached.
            _nameConfig = new PlayerNameConfig(gameNameConfig, data);
            callback.Invoke(_nameConfig);
        }

        public override void BuyChangePlayerName(string name, BuyChangePlayerNameDelegate callback)
        {
            // The first argument is null and the request body is assigned through Data below
            // before sending. On failure the caller is told Unknown through OnBuyChangeNameError,
            // and only then is the critical error raised.
            var serviceCall = new BuyChangePlayerName(null,
                error => { DispatchCriticalError(error, () => OnBuyChangeNameError(callback, name)); },
                response => OnBuyChangeNameResponse(response, callback, name));

            serviceCall.Data = new TBuyNameChangeRequest()
            {
                DesiredName = name
            };

            PepePlatformFacade.Instance().MakeRequest(serviceCall);
        }

        private void OnBuyChangeNameError(BuyChangePlayerNameDelegate callback, string name)
        {
            // Unknown is reported for request failures, together with the name that was asked for.
            callback.Invoke(TEChangeNameResult.Unknown, name);
        }

        private void OnBuyChangeNameResponse(ParsedServiceResponse<TBuyNameChangeResponse> response,
            BuyChangePlayerNameDelegate callback, string requestedName)
        {
            // The server can return a normal response whose result is not CHANGE_NAME_SUCCESS; that case
            // is reported as a business-logic critical error and the callback is not invoked.
            if (response.ServiceResponse.ChangeNameResult != TEChangeNameResult.CHANGE_NAME_SUCCESS)
            {
                var serviceError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.PlayerProfile,
                    TECustomErrorType.PepeBusinessLogicError,
                    response.ServiceResponse.ChangeNameResult.ToString());

                NotifyCriticalError(serviceError);
                return;
            }

            // On success the cached change count is taken from the server, leaderboard deltas and
            // inventory changes carried by the response are applied, and the account name is
            // updated, all before the caller's callback runs. Expects _nameConfig to have been
            // filled by GetPlayerNameConfig.
            _nameConfig.CurrentNameChanges = response.ServiceResponse.CurrentNameChanges;
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(response.EventLeaderboardsDeltas);
            _parent.Get<IPlayerInventory>().CacheUpdate(response, true);
            AccountSystem.Instance.UpdatePlayerName(requestedName);
            callback.Invoke(response.ServiceResponse.ChangeNameResult, requestedName);

            // A count of 1 means this purchase was the first counted change, so the player status
            // is fetched again to store its FirstNameChangeTimestamp in the cache; this request
            // has no error handler.
            if (response.ServiceResponse.CurrentNameChanges == 1)
            {
                var serviceCall1 = new GetPlayerNameStatus(
                    data => { _nameConfig.SetFirstTimestamp(data.FirstNameChangeTimestamp); });

                PepePlatformFacade.Instance().MakeRequest(serviceCall1);
            }
        }

        public override void  InitializeTitlesMap()
        {
#pragma warning disable CS0618
            var baseGameItemService = _parent.Get<BaseGameItemService>();
            List<GIModel> playerTitles = new List<GIModel>();
#pragma warning restore CS0618
            baseGameItemService.GetGameItemsByType<GIModel>(playerTitles, GameItemType.PlayerTitle);

            // Rebuilt from scratch on each call; items of the PlayerTitle type that are not
            // GIPlayerTitle instances are skipped.
            TitlesMap = new Dictionary<string, GIPlayerTitle>();
            for (int i = 0; i < playerTitles.Count; i++)
            {
                var playerTitle = playerTitles[i] as GIPlayerTitle;
                if(playerTitle != null)
                {
                    TitlesMap.AddOrUpdate(playerTitle.Id, playerTitle);
                }
            }
        }

        private void ChangeToNewTitle(string playerId, string titleId, Action successCallback,
            Action errorCallback)
        {
            var serviceCall = new ChangeActivePlayerTitle(
                new TChangePlayerActiveTitleRequest()
                {
                    PlayerId = playerId,
                    NewTitle = titleId
                },
                data => { SetupTitleAndDispatch(titleId, successCallback); },
                error => { DispatchCriticalError(error, errorCallback); });

            PepePlatformFacade.Instance().MakeRequest(serviceCall);
        }

        private void ChangeToDefaultTitle(Action successCallback, Action errorCallback)
        {
            var serviceCall = new DisablePlayerTitle(
                null,
                data => { SetupTitleAndDispatch(string.Empty, successCallback); },
                error => { DispatchCriticalError(error, errorCallback); });

            PepePlatformFacade.Instance().MakeRequest(serviceCall);
        }

        private void SetupTitleAndDispatch(string newTitleId, Action successCallback)
        {
            // Stores the new title ID in the shared account info before notifying the caller, so
            // the callback already sees it. After a disable, the stored ID is an empty string.
            AccountSystem.Instance.PlayerInfo.TitleId = newTitleId;
            successCallback.Invoke();
        }

        private void SetupProfileAndDispatch(TPlayerProfileResponse response, Action<PlayerProfileData> successCallback)
        {
            // A null title, or an ID missing from TitlesMap, leaves the displayed title text empty
            // rather than failing.
            var titleId = response.PlayerProfile.Title;
            var titleValue = string.Empty;
            if(titleId != null && TitlesMap.TryGetValue(titleId, out var titleGI))
            {
                titleValue = titleGI.Title;
            }
            
            successCallback.Invoke(new PlayerProfileData(response, titleValue));
        }

        private void OnGetProfileError(ErrorResponse response, Action errorCallback)
        {
            errorCallback.Invoke();
        }

        private void DispatchCriticalError(ErrorResponse response, Action errorCallback)
        {
            // The caller's error callback runs before the service error is raised.
            errorCallback.Invoke();
            var serviceError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.PlayerProfile, response);
            NotifyCriticalError(serviceError);
        }
    }
}
