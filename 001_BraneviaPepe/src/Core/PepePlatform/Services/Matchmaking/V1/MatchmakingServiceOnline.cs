/*
 * Client-side matchmaking and raid service that sends each operation through the
 * PepePlatformFacade singleton and turns transport responses into model results for the caller's
 * callbacks. Every request also carries a parsed-response handler, OnParsedResponse or
 * OnEndPlayerRaidSuccess, which feeds the response to the IPlayerInventory cache, so raid and
 * crate items can be read back from the inventory. IsInRaid is set when a raid or revenge starts
 * and cleared when a raid ends or an error goes through OnResponseError. That method reports
 * through the ServiceErrorLauncher built in Initialize, so Initialize has to run before any error
 * is reported or notifications are paused.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Matchmaking.V1
{
    using Branevia.Pepe.Business.Gameplay.Inventory;
    using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
    using Branevia.Pepe.Core.PepePlatform.Errors;
    using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
    using Branevia.Pepe.Core.PepePlatform.Facade;
    using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
    using Branevia.Pepe.Core.PepePlatform.Model;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
    using Branevia.Pepe.Core.PepePlatform.Services.Matchmaking;
    using global::Pepe.Client.Services;
    using global::Pepe.Client.Services.Common.Model.Response;
    using global::Pepe.Client.Services.Service.Prank.Matchmaking;
    using global::Pepe.Client.Services.Service.Prank.PlayerRaid;
    using global::Pepe.Client.Services.Transport.Battle;
    using global::Pepe.Client.Services.Transport.Battle.Input;
    using global::Pepe.Client.Services.Transport.Battle.Quickplay;
    using System;
    using System.Collections.Generic;
    public class MatchmakingServiceOnline : BaseMatchmakingService
    {
        /// <summary>
        /// Span between the two clock reads in Initialize; AfterInitialize reports it in
        /// milliseconds to analytics.
        /// </summary>
        private TimeSpan _initializeTime;
        private bool _errorNotificationEnabled;
        /// <summary>
        /// Created in Initialize; OnResponseError and the pause and resume methods dereference it,
        /// so they must not run before Initialize.
        /// </summary>
        private ServiceErrorLauncher _serviceErrorLauncher;

        public MatchmakingServiceOnline(ClientServices pParent) : base(pParent)
        {
        }

        public override void AfterInitialize()
        {
            base.AnalyticsInitComplete = true;
            base.AnalyticsInitSuccess = true;
            // DateTime.Now.Millisecond is the millisecond part of the current time, not a
            // timestamp.
            AnalyticsManager.Instance.AddMatchmakingServiceInitialization(base.AnalyticsInitSuccess, (long)this._initializeTime.TotalMilliseconds, DateTime.Now.Millisecond);
        }

        /// <summary>
        /// Builds the end-of-raid request from the battle's recorded inputs (none without a battle). Without an
        /// errorCallback, errors go to OnResponseError, which calls successCallback with null.
        /// </summary>
        public override void EndPlayerRaid(string playerRaidId, Branevia.Pepe.Battle.BattleInstance endedBattleInstance, bool victory, int starCount, List<string> attackersPlayerItemIds, Action<EndRaidResult> successCallback, Action<ErrorResponse> errorCallback = null, Dictionary<string, int> attackersPowerMap = null, Dictionary<string, int> defendersPowerMap = null)
        {
            // Takes the parsed response rather than the bare one, because OnEndPlayerRaidSuccess
            // needs it for the inventory cache and the leaderboard deltas.
            Action<global::Pepe.Client.Services.Common.Model.Response.ParsedServiceResponse<TEndRaidResponse>> action = delegate (global::Pepe.Client.Services.Common.Model.Response.ParsedServiceResponse<TEndRaidResponse> psr) {
                this.OnEndPlayerRaidSuccess(psr, successCallback);
            };
            // A caller-supplied errorCallback replaces OnResponseError entirely, so in that case
            // IsInRaid stays set and _serviceErrorLauncher is not told about the error.
            Action<ErrorResponse> action2 = errorCallback ?? ((error) => this.OnResponseError<EndRaidResult>(error, successCallback, true));
            List<TBattleInput> battleInputs = new List<TBattleInput>();
            // The null check sits in the loop condition, so a missing battle gives an empty list;
            // each recorded input becomes one transport input in the same order.
            for (int i = 0; endedBattleInstance != null && i < endedBattleInstance.BattleInputs.Count; i++)
            {
                Branevia.Pepe.Battle.BattleInput input = endedBattleInstance.BattleInputs[i];
                // Team1 maps to TEAM1, Team2 to TEAM2, and any other team value to NONE.
                battleInputs.Add(new TBattleInput {
                    CharacterId = input.CharacterId,
                    SkillId = input.SkillId,
                    PrankTeam = input.Team == Branevia.Pepe.Battle.Model.EPrankTeam.Team1 ? global::Pepe.Client.Services.Transport.Battle.Prank.Team.TEPrankTeam.TEAM1 : ((input.Team == Branevia.Pepe.Battle.Model.EPrankTeam.Team2) ? global::Pepe.Client.Services.Transport.Battle.Prank.Team.TEPrankTeam.TEAM2 : global::Pepe.Client.Services.Transport.Battle.Prank.Team.TEPrankTeam.NONE)
                });
            }
            // The other requests here take request, success, error and parsed handlers in that
            // order; here the success slot is null and the parsed-response handler carries the
            // result.
            EndRaid request = new EndRaid(new TEndRaidRequest {
                PlayerRaidId = playerRaidId,
                Win = victory,
                PlayerCharacterIds = attackersPlayerItemIds,
                StarCount = starCount,
                AttackerCharactersPower = attackersPowerMap,
                DefenderCharactersPower = defendersPowerMap,
                BattleInputs = battleInputs
            }, null, action2, action);
            PepePlatformFacade.Instance().MakeRequest<TEndRaidResponse, ErrorResponse>(request, false);
        }

        /// <summary>
        /// Errors go to OnRevengeInfoError rather than OnResponseError, so IsInRaid is untouched
        /// and passing an errorCallback does not stop the error from being reported.
        /// </summary>
        public override void GetRevengeInfo(string sharedCrateId, Action<RevengeInfoResult> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            PepePlatformFacade.Instance().MakeRequest<TRevengeInfoResponse, ErrorResponse>(new RevengeInfo(new TRevengeInfoRequest {
                SharedCrateId = sharedCrateId
            }, delegate (TRevengeInfoResponse tRevengeResponse) {
                this.OnRevengeInfoSuccess(tRevengeResponse, successCallback);
            }, delegate (ErrorResponse err) {
                this.OnRevengeInfoError(err, errorCallback);
            }, new Action<ParsedServiceResponse<TRevengeInfoResponse>>(this.OnParsedResponse)), false);
        }

        public override void Initialize()
        {
            // Errors reported through this launcher are grouped as matchmaking errors and
            // forwarded to NotifyCriticalError.
            this._serviceErrorLauncher = new ServiceErrorLauncher(EServiceErrorGroup.MatchMaking, new Action<BaseServiceError>(base.NotifyCriticalError));
            // The span between this read and the next one is what AfterInitialize reports as
            // initialization time.
            DateTime now = DateTime.Now;
            this._initializeTime = DateTime.Now - now;
            // The service is marked ready as soon as local setup ends; nothing here waits on the
            // server.
            base.Status = EStatus.Ready;
        }

        /// <summary>
        /// IsInRaid is cleared and the inventory cache and event leaderboards are updated even when
        /// callback is null; only building the result depends on callback.
        /// </summary>
        private void OnEndPlayerRaidSuccess(ParsedServiceResponse<TEndRaidResponse> tResponse, Action<EndRaidResult> callback)
        {
            base.IsInRaid = false;
            // CacheUpdate returns the items it touched, which are searched below for the raid's
            // crate.
            List<PlayerItem> list = base._parent.Get<IPlayerInventory>().CacheUpdate(tResponse, true);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(tResponse.EventLeaderboardsDeltas);
            if (callback != null)
            {
                PlayerItemCrate crate = null;
                // Takes the first crate in list order: for items [character, crate A, crate B] the
                // result gets crate A, and with no crate, Crate stays null.
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].Type == EPlayerItemType.Crate)
                    {
                        crate = list[i] as PlayerItemCrate;
                        break;
                    }
                }
                // Item drops are copied one to one in server order, with capacity preset to the
                // drop count.
                List<GIItemDropEntity> itemDrops = new List<GIItemDropEntity>(tResponse.ServiceResponse.ItemDrops.Count);
                for (int j = 0; j < tResponse.ServiceResponse.ItemDrops.Count; j++)
                {
                    global::Pepe.Client.Services.Transport.Data.Utils.TItemDrop drop = tResponse.ServiceResponse.ItemDrops[j];
                    itemDrops.Add(new GIItemDropEntity(drop.ItemId, drop.Amount, drop.IsSpecial));
                }
                callback(new EndRaidResult { 
                    Crate = crate,
                    ItemDrops = itemDrops,
                    Trophies = tResponse.ServiceResponse.TrophiesOutcome,
                    AtRewardLimit = tResponse.ServiceResponse.AtRewardLimit,
                    NextRewardReset = tResponse.ServiceResponse.NextRewardReset
                });
            }
        }

        /// <summary>
        /// Shared parsed-response handler for every request except EndRaid; the list of updated
        /// items that CacheUpdate returns is discarded here.
        /// </summary>
        private void OnParsedResponse(ParsedServiceResponse parsedResponse)
        {
            this._parent.Get<IPlayerInventory>().CacheUpdate(parsedResponse, true);
        }

        /// <summary>
        /// Clears IsInRaid for any failure routed here, including search and refresh failures.
        /// notifyError is passed through to the launcher, and the callback runs from the delegate
        /// handed to it.
        /// </summary>
        public override void OnResponseError<T>(ErrorResponse errorResponse, Action<T> callback, bool notifyError = true)
        {
            base.IsInRaid = false;
            this._serviceErrorLauncher.NotifyError(errorResponse, delegate {
                if (callback != null)
                {
                    // When T is ErrorResponse, as in StartPlayerRaid and StartRevenge, the
                    // callback is an error handler and gets the error itself; otherwise it is a
                    // success callback and gets default(T) to mark the failure.
                    Action<ErrorResponse> action = callback as Action<ErrorResponse>;
                    if (action != null)
                    {
                        action(errorResponse);
                    }
                    else
                    {
                        callback(default(T));
                    }
                }
            }, notifyError);
        }

        /// <summary>
        /// Maps the error under the crate group, not matchmaking, and calls NotifyCriticalError
        /// directly instead of going through _serviceErrorLauncher; errorCallback runs afterwards
        /// if one was given.
        /// </summary>
        private void OnRevengeInfoError(ErrorResponse err, Action<ErrorResponse> errorCallback)
        {
            BaseServiceError error = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Crate, err);
            base.NotifyCriticalError(error);
            if (errorCallback != null)
            {
                errorCallback(err);
            }
        }

        /// <summary>
        /// The result is built only when there is a callback; IsInRaid is left as it was.
        /// </summary>
        private void OnRevengeInfoSuccess(TRevengeInfoResponse revengeResponse, Action<RevengeInfoResult> successCallback)
        {
            if (successCallback != null)
            {
                successCallback(new RevengeInfoResult(revengeResponse));
            }
        }

        /// <summary>
        /// Converts each transport entry into a model MatchmakingEntry in order and passes the
        /// expiration timeout and refresh count through unchanged.
        /// </summary>
        private void OnSearchMatchSuccess(global::Pepe.Client.Services.Transport.Matchmaking.V1.TMatchmakingSearchResult tSearchResult, Action<MatchmakingSearchResult> callback)
        {
            List<Branevia.Pepe.Core.PepePlatform.Model.MatchmakingEntry> matchmakingEntryList = new List<Branevia.Pepe.Core.PepePlatform.Model.MatchmakingEntry>(tSearchResult.MatchmakingEntryList.Count);
            for (int i = 0; i < tSearchResult.MatchmakingEntryList.Count; i++)
            {
                matchmakingEntryList.Add(new Branevia.Pepe.Core.PepePlatform.Model.MatchmakingEntry(tSearchResult.MatchmakingEntryList[i]));
            }
            callback(new MatchmakingSearchResult(matchmakingEntryList, tSearchResult.ResultExpirationTimeout, tSearchResult.CurrentSearchRefreshes));
        }

        /// <summary>
        /// Sets IsInRaid before the callback runs. The raid item is looked up in the inventory
        /// cache by the returned PlayerRaidId, and the as cast gives null if it is missing or not a
        /// raid; the seed is passed on unchanged.
        /// </summary>
        private void OnStartPlayerRaidSuccess(TStartRaidResponse tResponse, Action<PlayerItemRaid, int> callback)
        {
            base.IsInRaid = true;
            IPlayerInventory inventory = base._parent.Get<IPlayerInventory>();
            if (callback != null)
            {
                callback(inventory.GetItemByPlayerItemId(tResponse.PlayerRaidId) as PlayerItemRaid, tResponse.Seed);
            }
        }

        /// <summary>
        /// Works like OnStartPlayerRaidSuccess, except that the result object is built even when
        /// callback is null.
        /// </summary>
        private void OnStartRevengeSuccess(TStartRevengeResponse tResponse, Action<StartRevengeResult> callback)
        {
            base.IsInRaid = true;
            IPlayerInventory inventory = base._parent.Get<IPlayerInventory>();
            StartRevengeResult revengeResult = new StartRevengeResult(inventory.GetItemByPlayerItemId(tResponse.PlayerRaidId) as PlayerItemRaid, tResponse.Seed);
            if (callback != null)
            {
                callback(revengeResult);
            }
        }

        /// <summary>
        /// Affects only errors routed through OnResponseError; OnRevengeInfoError does not use the
        /// launcher.
        /// </summary>
        public override void PauseErrorNotification()
        {
            this._serviceErrorLauncher.PauseErrorNotifications();
        }

        /// <summary>
        /// Identical to SearchMatch apart from the MatchmakingRefresh request type; both share
        /// OnSearchMatchSuccess and OnParsedResponse.
        /// </summary>
        public override void RefreshMatches(Action<MatchmakingSearchResult> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            Action<global::Pepe.Client.Services.Transport.Matchmaking.V1.TMatchmakingSearchResult> action = delegate (global::Pepe.Client.Services.Transport.Matchmaking.V1.TMatchmakingSearchResult tSearchResult) {
                this.OnSearchMatchSuccess(tSearchResult, successCallback);
            };
            // With no errorCallback, a failure is notified and then reaches successCallback as
            // default(MatchmakingSearchResult).
            Action<ErrorResponse> action2 = errorCallback ?? ((error) => this.OnResponseError<MatchmakingSearchResult>(error, successCallback, true));
            MatchmakingRefresh request = new MatchmakingRefresh(action, action2, new Action<ParsedServiceResponse<global::Pepe.Client.Services.Transport.Matchmaking.V1.TMatchmakingSearchResult>>(this.OnParsedResponse));
            PepePlatformFacade.Instance().MakeRequest<global::Pepe.Client.Services.Transport.Matchmaking.V1.TMatchmakingSearchResult, ErrorResponse>(request, false);
        }

        public override void ResumeErrorNotification()
        {
            this._serviceErrorLauncher.ResumeErrorNotifications();
        }

        public override void SearchMatch(Action<MatchmakingSearchResult> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            Action<global::Pepe.Client.Services.Transport.Matchmaking.V1.TMatchmakingSearchResult> action = delegate (global::Pepe.Client.Services.Transport.Matchmaking.V1.TMatchmakingSearchResult tSearchResult) {
                this.OnSearchMatchSuccess(tSearchResult, successCallback);
            };
            Action<ErrorResponse> action2 = errorCallback ?? ((error) => this.OnResponseError<MatchmakingSearchResult>(error, successCallback, true));
            MatchmakingSearch request = new MatchmakingSearch(action, action2, new Action<ParsedServiceResponse<global::Pepe.Client.Services.Transport.Matchmaking.V1.TMatchmakingSearchResult>>(this.OnParsedResponse));
            PepePlatformFacade.Instance().MakeRequest<global::Pepe.Client.Services.Transport.Matchmaking.V1.TMatchmakingSearchResult, ErrorResponse>(request, false);
        }

        /// <summary>
        /// Only the target's MatchMakingId is sent, so target must be non-null. Errors always pass
        /// through OnResponseError with notifyError false, so IsInRaid is cleared and the error
        /// itself reaches errorCallback.
        /// </summary>
        public override void StartPlayerRaid(Branevia.Pepe.Core.PepePlatform.Model.MatchmakingEntry target, Action<PlayerItemRaid, int> successCallback, Action<ErrorResponse> errorCallback)
        {
            Action<TStartRaidResponse> action = delegate (TStartRaidResponse tRaidResponse) {
                this.OnStartPlayerRaidSuccess(tRaidResponse, successCallback);
            };
            Action<ErrorResponse> action2 = delegate (ErrorResponse error) {
                this.OnResponseError<ErrorResponse>(error, errorCallback, false);
            };
            StartRaid request = new StartRaid(new TStartRaidRequest { MatchmakingTargetId = target.MatchMakingId }, action, action2, new Action<ParsedServiceResponse<TStartRaidResponse>>(this.OnParsedResponse));
            PepePlatformFacade.Instance().MakeRequest<TStartRaidResponse, ErrorResponse>(request, false);
        }

        /// <summary>
        /// Follows the StartPlayerRaid pattern: success sets IsInRaid through
        /// OnStartRevengeSuccess, and onError is reached through OnResponseError with notifyError
        /// false.
        /// </summary>
        public override void StartRevenge(string targetId, string sharedCrateId, Action<StartRevengeResult> onResponse, Action<ErrorResponse> onError)
        {
            StartRevenge request = new StartRevenge(new TStartRevengeRequest {
                PlayerId = targetId,
                SharedCrateId = sharedCrateId
            }, delegate (TStartRevengeResponse tRevengeResponse) {
                this.OnStartRevengeSuccess(tRevengeResponse, onResponse);
            }, delegate (ErrorResponse error) {
                this.OnResponseError<ErrorResponse>(error, onError, false);
            }, new Action<ParsedServiceResponse<TStartRevengeResponse>>(this.OnParsedResponse));
            PepePlatformFacade.Instance().MakeRequest<TStartRevengeResponse, ErrorResponse>(request, false);
        }
    }
}
