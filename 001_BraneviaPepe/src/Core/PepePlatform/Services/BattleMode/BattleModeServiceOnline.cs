/*
 * Keeps the client's list of core campaigns in step with the server and sends stage start, finish,
 * auto-win and refresh requests for those campaigns. Initialize asks for the campaign list. The
 * response runs Setup as a coroutine, which waits on the game item service, adds each available
 * campaign not seen before with its weight, and marks the service Ready. Each campaign's player
 * status then schedules a timed re-request at its next reset and pulls fresh campaign info, which
 * updates the shared CampaignInfo entry and raises CampaignUpdatedMessage. Level-ups and live-ops
 * updates trigger a new list request, guarded so that only one is in flight at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.UI.GameModes.Campaign;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Branevia.Pepe.Core.PepePlatform.Services.LiveOps;
using Branevia.Util;
using Frictionless;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Battle.Campaign.v2;
using Pepe.Client.Services.Service.Battle.Campaign.V2;
using Pepe.Client.Services.Transport.Battle.Campaign.V2;
using Pepe.Client.Services.Transport.Matchmaking.V1;
using TBase = Thrift.Protocol.TBase;

namespace Branevia.Pepe.Core.PepePlatform.Services.BattleMode
{
    public class BattleModeServiceOnline: BaseBattleModeService
    {
        /// <summary>
        /// Action id under which each campaign's reset re-request is scheduled, with the campaign
        /// id as the second key.
        /// </summary>
        private const string _campaignsActionId = "campaign";
        private IPlayerInventory _inventory;
        /// <summary>
        /// Campaigns added by Setup, in listing order. GetCampaigns hands out this same list
        /// object, and its entries are updated in place.
        /// </summary>
        private List<CampaignInfo> _campaigns;
        /// <summary>
        /// Ids already present in _campaigns, checked by Setup so that a campaign is never added
        /// twice.
        /// </summary>
        private HashSet<string> _campaignsId;
        /// <summary>
        /// True while a list request or its Setup is pending. While it is set, RequestListCampaigns
        /// does not send another request.
        /// </summary>
        private bool _campaignRequested;
        private bool _errorNotificationEnabled;
        /// <summary>
        /// Created in Initialize. Every error path in this class goes through it, so pausing or
        /// resuming it covers all of this service's requests.
        /// </summary>
        private ServiceErrorLauncher _serviceErrorLauncher;

        public BattleModeServiceOnline(ClientServices services): base(services)
        {
        }

        /// <summary>
        /// Detaches the two listeners that AfterInitialize attached.
        /// </summary>
        ~BattleModeServiceOnline()
        {
            MessageRouter.RemoveListener<LevelUpMessage>(OnPlayerLevelUp);
            MessageRouter.RemoveListener<LiveOpsEventsUpdatedMessage>(CheckCampaignEvents);
        }

        public override void Initialize()
        {
            // The collections below must exist before RequestListCampaigns runs, because its
            // response handler Setup writes into them.
            _serviceErrorLauncher = new ServiceErrorLauncher(EServiceErrorGroup.BattleModes, NotifyCriticalError);

            _inventory = _parent.Get<IPlayerInventory>();
            _campaignsId = new HashSet<string>();
            _campaigns = new List<CampaignInfo>();
            RequestListCampaigns();
        }

        public override void AfterInitialize()
        {
            // Asks for the player status of every campaign added so far. Campaigns added later get
            // their status request from Setup, once Status is Ready.
            for (int i = 0; i < _campaigns.Count; ++i)
            {
                RequestGetPlayerCoreCampaignStatus(_campaigns[i].CampaignId);
            }

            // Listeners are attached only here, so level-ups and live-ops updates that arrive
            // before AfterInitialize do not refresh the list.
            MessageRouter.AddListener<LevelUpMessage>(OnPlayerLevelUp);
            MessageRouter.AddListener<LiveOpsEventsUpdatedMessage>(CheckCampaignEvents);
        }

        private void CheckCampaignEvents(LiveOpsEventsUpdatedMessage obj)
        {
            RequestListCampaigns();
        }

        private void OnPlayerLevelUp(LevelUpMessage obj)
        {
            RequestListCampaigns();
        }

        private void RequestListCampaigns()
        {
            if (!_campaignRequested)
            {
                // The list request carries no payload. On failure, the guard flag is cleared
                // before the error is reported, so a later trigger can retry.
                ListCoreCampaigns request = new ListCoreCampaigns
                (
                    null,
                    ListCampaignsSuccessCallback,
                    error =>
                    {
                        _campaignRequested = false;
                        ErrorCallback(error);
                    }
                );
                PepePlatformFacade.Instance().MakeRequest(request);
                // Set right after sending. It stays true until Setup runs to its end or the
                // request fails.
                _campaignRequested = true;
            }
        }

        private void ListCampaignsSuccessCallback(TListCampaignInfoResponse obj)
        {
            // Setup may have to wait for game items to load, so it runs as a coroutine on
            // EventProxy rather than inside this callback.
            EventProxy.StartCoroutine(Setup(obj));
        }

        private IEnumerator Setup(TListCampaignInfoResponse obj)
        {
            var gameitemService = _parent.Get<BaseGameItemService>();
            // Polls once per frame. The loop ends as soon as the item service is Ready or already
            // holds Stage items.
            while (gameitemService.Status != EStatus.Ready && !gameitemService.HasType(GameItemType.Stage))
            {
                yield return null;
            }

            // Only the first BattleMode item supplies weights. If there is none, gameMode is null
            // and every campaign gets weight 1.
            var gameModesItem = gameitemService.GetGameItemsSourceByType(GameItemType.BattleMode);
            var gameMode = gameModesItem.Count > 0 ? gameModesItem[0] as GIBattleMode : null;

            for (int i = 0; i < obj.CampaignInfo.Count; ++i)
            {
                TCampaignInfo campaignInfo = obj.CampaignInfo[i];
                // Campaign ids already seen are skipped, so a repeated list response never adds a
                // campaign twice. The id is recorded only when the campaign is available, so a
                // later listing can still add one that becomes available.
                if (_campaignsId.Contains(campaignInfo.CampaignId))
                {
                    continue;
                }

                // A campaign with no matching GICampaign item, or whose item is not available, is
                // skipped and its id is not recorded.
                var campaignModel = gameitemService.GetGameItemById<GICampaign>(campaignInfo.CampaignId, GameItemType.Unknown);
                if (campaignModel != null && campaignModel.IsAvailable)
                {
                    _campaignsId.Add(campaignInfo.CampaignId);
                    // The weight comes from the battle mode reference whose ModelReferenceId
                    // equals the campaign item id. For example, a reference with Weight 3 gives 3,
                    // and no reference gives the default 1.
                    var reference = gameMode?.BattleModesReferences.Find(p => p.ModelReferenceId == campaignModel.Id);
                    _campaigns.Add(
                        new CampaignInfo(
                            campaignInfo,
                            reference?.Weight ?? 1));

                    // During the first listing Status is not yet Ready, so AfterInitialize
                    // requests the status later. On later listings the status is requested right
                    // away.
                    if (Status == EStatus.Ready)
                    {
                        RequestGetPlayerCoreCampaignStatus(campaignInfo.CampaignId);
                    }
                }
            }

            // The list-updated message is raised only on re-listings, not on the first listing
            // that makes the service Ready.
            if (Status == EStatus.Ready)
            {
                MessageRouter.RaiseMessage(new CampaignsListUpdatedMessage());
            }
            Status = EStatus.Ready;
            // Cleared only once Setup has run to the end. Until then RequestListCampaigns ignores
            // new triggers, so at most one list request is in flight. If the list request fails,
            // the error handler clears this flag.
            _campaignRequested = false;
        }

        /// <summary>
        /// The status response goes to SetupActionScheduler, which schedules this method again, so
        /// each listed campaign keeps refreshing at its resets.
        /// </summary>
        public void RequestGetPlayerCoreCampaignStatus(string campaignId)
        {
            TGetPlayerCampaignStatusRequest request = new TGetPlayerCampaignStatusRequest() { CampaignId = campaignId };

            global::Pepe.Client.Services.Service.Battle.Campaign.V2.GetPlayerCampaignStatus apiCall = new global::Pepe.Client.Services.Service.Battle.Campaign.V2.GetPlayerCampaignStatus(request, SetupActionScheduler, ErrorCallback);
            PepePlatformFacade.Instance().MakeRequest(apiCall);
        }

        private void SetupActionScheduler(TPlayerCampaignStatus obj)
        {
            // Server times are in milliseconds. A reset 90,000 ms after the current server time
            // gives 90 seconds.
            float timeToReset = (obj.NextResetTime - _parent.Get<IGlobalTime>().ServerTime()) / 1000.0f; // Seconds
            // A reset time that has already passed is only logged. The value is still handed to
            // the scheduler below.
            if (timeToReset <= 0)
            {
                Debug.LogErrorFormat("[BattleModeServiceOnline] 'timeToReset' is lower than 0! ({0})!", timeToReset);
            }
            // Status is requested only for campaigns in _campaigns, so Find gives the entry to update.
            CampaignInfo info = _campaigns.Find(p => p.CampaignId == obj.CampaignId);
            info.Update(obj);

            // Also fetches the full campaign info, so listeners get CampaignUpdatedMessage with
            // the new state.
            RequestUpdatedCampaignInfo(obj.CampaignId);

            ActionScheduler actionScheduler = ServiceFactory.Instance.Resolve<ActionScheduler>();
            // When the delay runs out, the status is requested again, and that response schedules
            // the next reset.
            actionScheduler.ScheduleAction(
                _campaignsActionId,
                obj.CampaignId,
                timeToReset,
                () =>
                {
                    RequestGetPlayerCoreCampaignStatus(obj.CampaignId);
                });
        }

        public override List<CampaignInfo> GetCampaigns()
        {
            // Returns the live list, not a copy, so callers see later additions and in-place
            // updates.
            return _campaigns;
        }

        public override void RequestStartStage(StageInfo stage, Action successCallback, Action errorCallback)
        {
            ChapterInfo chapter = stage.Act.Chapter;

            TStartStageRequest request = new TStartStageRequest() {
                CampaignId = chapter.Campaign.CampaignId,
                ActId = stage.Act.ActId,
                StageId = stage.StageId,
                ChapterId = chapter.ChapterId
            };

            // The caller's callbacks get no data. The last argument applies the parsed response to
            // the inventory cache and the leaderboard deltas.
            var apiCall = new global::Pepe.Client.Services.Service.Battle.Campaign.V2.StartStage(request, response => { successCallback?.Invoke(); }, error => { ErrorCallback(error, errorCallback); }, StartStageSuccessCallback);

            PepePlatformFacade.Instance().MakeRequest(apiCall);
        }

        /// <summary>
        /// Applies the inventory changes and event leaderboard deltas that come with the
        /// start-stage response.
        /// </summary>
        private void StartStageSuccessCallback(ParsedServiceResponse parsedResponse)
        {
            _inventory.CacheUpdateCallback(parsedResponse);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedResponse.EventLeaderboardsDeltas);
        }

        public override void RequestEndStage(StageInfo stage, List<string> attackers, IEnumerable<BaseTownRaidCharAttribs> defenders, int starCount, bool won, Action<List<GIItemDropEntity>> successCallback, Dictionary<string,int> attackersPowerMap = null, Dictionary<string,int> defendersPowerMap = null)
        {
            var campaignId = stage.Act.Chapter.Campaign.CampaignId;

            // Each defender is mapped to a matchmaking defender record by item id, level,
            // evolution and quality. The power maps are sent as given, including when they are
            // null.
            TFinishStageRequest request = new TFinishStageRequest() {
                CampaignId = campaignId,
                ChapterId = stage.Act.Chapter.ChapterId,
                ActId = stage.Act.ActId,
                StageId = stage.StageId,
                StarCount = starCount,
                Won = won,
                Attackers = attackers,
                Defenders = defenders.Select(i => new TMatchmakingDefender()
                {
                    CharacterId = i.GameItemId,
                    Level = i.Level,
                    Evolution = i.Evolution,
                    Quality = i.Quality
                }).ToList(),
                AttackerCharactersPower = attackersPowerMap,
                DefenderCharactersPower = defendersPowerMap
            };

            // The caller's callback is held back until the campaign info refresh finishes, so the
            // caller sees the updated campaign state.
            var apiCall = new FinishStage(request, response => { OnFinishStageRequestResponse(campaignId, response, successCallback); }, ErrorCallback, OnFinishStageRequestParsedResponse);

            PepePlatformFacade.Instance().MakeRequest(apiCall);
        }

        private void OnFinishStageRequestParsedResponse(ParsedServiceResponse response)
        {
            _inventory.CacheUpdateCallback(response);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(response.EventLeaderboardsDeltas);
        }

        private void OnFinishStageRequestResponse(string campaignId, TFinishStageResponse response, Action<List<GIItemDropEntity>> successCallback)
        {
            // The drop list is empty rather than null when the response has no drops. It reaches
            // the caller only after RequestUpdatedCampaignInfo has updated the campaign.
            List<GIItemDropEntity> items = new List<GIItemDropEntity>();
            if (response.ItemDrops != null)
            {
                for (int i = 0; i < response.ItemDrops.Count; i++)
                {
                    items.Add(new GIItemDropEntity(response.ItemDrops[i]));
                }
            }
            RequestUpdatedCampaignInfo(campaignId, ()=>successCallback(items));
        }

        public override void RequestUpdatedCampaignInfo(string campaignId, Action callback = null)
        {
            // Parsed inventory changes go straight to the inventory cache. The campaign response
            // updates the matching entry, and then the optional callback runs.
            var apiCall = new GetUpdatedCampaignInfo(new TGetCampaignInfoRequest { CampaignId = campaignId }, p =>
            {
                UpdateCampaign(p);
                callback?.Invoke();
            }, ErrorCallback, _inventory.CacheUpdateCallback);
            PepePlatformFacade.Instance().MakeRequest(apiCall);
        }

        private void UpdateCampaign(TGetCampaignInfoResponse obj)
        {
            // Updates the CampaignInfo object held in _campaigns, so references obtained from
            // GetCampaigns see the change, and then announces it.
            CampaignInfo info = _campaigns.Find(p => p.CampaignId == obj.CampaignInfo.CampaignId);
            info.Update(obj.CampaignInfo);
            MessageRouter.RaiseMessage(new CampaignUpdatedMessage()
            {
                Campaign = info
            });
        }

        private void ErrorCallback(ErrorResponse errorResponse, Action errorCallback)
        {
            // Every request failure of this service ends here, along with the caller's optional
            // error callback.
            _serviceErrorLauncher.NotifyError(errorResponse, errorCallback);
        }

        private void ErrorCallback(ErrorResponse errorResponse)
        {
            // Overload for request constructors that take a one-argument error handler.
            ErrorCallback(errorResponse, null);
        }

        public override void PauseErrorNotification()
        {
            // Acts on the shared launcher, so it affects error notifications for every request of
            // this service.
            _serviceErrorLauncher.PauseErrorNotifications();
        }

        public override void ResumeErrorNotification()
        {
            _serviceErrorLauncher.ResumeErrorNotifications();
        }

        public override void RequestStageAutoWin(StageInfo stage, Action<List<GIItemDropEntity>> successCallback)
        {
            // There is no plain success handler. The results arrive through the parsed-response
            // handler below.
            var apiCall = new AutoWin(
                new TAutoWinRequest(){ StageId = stage.StageId, ActId = stage.Act.ActId, ChapterId = stage.Act.Chapter.ChapterId, CampaignId = stage.Act.Chapter.Campaign.CampaignId },
                null,
                p =>
                {
                    // On failure the caller still gets its callback, with null in place of a drop
                    // list, so it can tell failure apart from an empty drop.
                    OnAutoWinError(p, successCallback);
                },
                p =>
                {
                    OnAutoWinResponse(p, stage, successCallback);
                });
            PepePlatformFacade.Instance().MakeRequest(apiCall);
        }

        private void OnAutoWinError(ErrorResponse errorResponse, Action<List<GIItemDropEntity>> successCallback)
        {
            Debug.LogError(errorResponse.customError?.Info);
            successCallback(null);
        }

        /// <summary>
        /// Unlike the finish-stage path, the caller is called right away, and the campaign refresh
        /// finishes later without waiting.
        /// </summary>
        private void OnAutoWinResponse(ParsedServiceResponse<TAutoWinResponse> response, StageInfo stage, Action<List<GIItemDropEntity>> successCallback)
        {
            _inventory.CacheUpdate(response);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(response.EventLeaderboardsDeltas);
            List<GIItemDropEntity> items = new List<GIItemDropEntity>();
            if (response.ServiceResponse.ItemDrops != null)
            {
                for (int i = 0; i < response.ServiceResponse.ItemDrops.Count; i++)
                {
                    items.Add(new GIItemDropEntity(response.ServiceResponse.ItemDrops[i]));
                }
            }
            RequestUpdatedCampaignInfo(stage.Act.Chapter.Campaign.CampaignId);
            successCallback(items);
        }

        public override void RefreshStage(StageInfo stage)
        {
            // Works in two steps. The refresh response updates the inventory, and then UpdateStage
            // fetches the stage's new info.
            var request = new RefreshStage(
                new TRefreshStageRequest{ActId = stage.Act.ActId, StageId = stage.StageId, CampaignId = stage.Act.Chapter.Campaign.CampaignId},
                null,
                ErrorCallback,
                p => UpdateStage(p,stage));

            PepePlatformFacade.Instance().MakeRequest(request);
        }

        private void UpdateStage(ParsedServiceResponse<TBase> parsedResponse, StageInfo stage)
        {
            _inventory.CacheUpdate(parsedResponse);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedResponse.EventLeaderboardsDeltas);

            // The stage is identified by campaign, act and stage id. Only the parsed response is
            // handled.
            var apiCall = new GetUpdatedStageInfo(
                new TGetStageInfoRequest {CampaignId = stage.Act.Chapter.Campaign.CampaignId, ActId = stage.Act.ActId, StageId = stage.StageId},
                null,
                ErrorCallback,
                p => { OnStageUpdated(p, stage); });

            PepePlatformFacade.Instance().MakeRequest(apiCall);
        }

        /// <summary>
        /// Updates the caller's StageInfo object in place and raises StageUpdatedMessage for it.
        /// </summary>
        private void OnStageUpdated(ParsedServiceResponse<TGetStageInfoResponse> obj, StageInfo stage)
        {
            _inventory.CacheUpdate(obj);
            stage.Update(obj.ServiceResponse.CampaignStageInfo);
            MessageRouter.RaiseMessage(new StageUpdatedMessage() {Stage = stage});
        }

    }

    /// <summary>
    /// Marker message that Setup raises when a later campaign listing completes. It carries no
    /// data.
    /// </summary>
    internal class CampaignsListUpdatedMessage
    {
    }

}
