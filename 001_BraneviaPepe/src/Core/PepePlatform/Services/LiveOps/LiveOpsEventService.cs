/*
 * Tracks the player's live-ops events once the tutorial is done and the game is in the
 * city-builder state, keeps them refreshed from the server, and preloads interstitial art for
 * them. The constructor hooks a per-frame Update that, about once a second, lazily runs Initialize
 * and then either sends a heartbeat refresh or checks whether any timed event has reached its next
 * state date. Inventory change callbacks re-sort the events, rebuild the set of interstitials to
 * load and raise LiveOpsEventsUpdatedMessage. Loaded interstitials are handed out by
 * GetNextLoadedInterstitial and retired by ConfirmInterstitialAppearance, which also counts
 * appearances in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Base;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Branevia.Pepe.Core.PepePlatform.Services.Queue;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;
using Branevia.Util;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.LiveOps
{
    public class LiveOpsEventService
    {
        public LiveOpsEventService()
        {
            // CanHandleEvents reads these before Initialize may run, so they are resolved here.
            _clientServices = ServiceFactory.Instance.Resolve<ClientServices>();
            _stateManager = ServiceFactory.Instance.Resolve<PepeStateManager>();
            // Update is driven by EventProxy for the life of the instance; this class never
            // removes the listener.
            EventProxy.OnUpdate.AddListener(Update);
        }

        /// <summary>
        /// Builds all cached state in one pass and must run before any event query; Update and
        /// GetNextLoadedInterstitial call it lazily while _isInitialized is false.
        /// </summary>
        private void Initialize()
        {
            _inventory = _clientServices.Get<IPlayerInventory>();
            _gameItems = _clientServices.Get<BaseGameItemService>();
            _globalTime = _clientServices.Get<IGlobalTime>();

            List<PlayerItem> playerItemsOfTypeLiveOpsEvent = this._inventory.GetItemsByType(EPlayerItemType.LiveOpsEvent);
            List<PlayerItemLiveOpsEvent> liveOpsEventsOfTypeLiveOpsEvent = new List<PlayerItemLiveOpsEvent>();
            for (int i = 0; i < playerItemsOfTypeLiveOpsEvent.Count; i++)
            {
                PlayerItemLiveOpsEvent playerItemLiveOps = playerItemsOfTypeLiveOpsEvent[i] as PlayerItemLiveOpsEvent;
                if (playerItemLiveOps != null)
                {
                    liveOpsEventsOfTypeLiveOpsEvent.Add(playerItemLiveOps);
                }
            }
            // _isLoginSetup is true only across this block. The direct OnPlayerEventsUpdated call
            // below therefore loads at most one interstitial, the first eligible one in sorted
            // order, and marks the rest ignored for the session. Later callbacks run with the flag
            // false and load every eligible interstitial.
            this._isLoginSetup = true;
            this._playerEvents = new UpToDatePlayerItemTypeList<PlayerItemLiveOpsEvent>(liveOpsEventsOfTypeLiveOpsEvent, delegate
            {
                OnPlayerEventsUpdated();
            }, true);
            // Called directly so the initial list is sorted and its interstitials chosen while
            // _isLoginSetup is still true.
            this.OnPlayerEventsUpdated();

            List<PlayerItemAlliance> playerItemsOfTypeAlliance = new List<PlayerItemAlliance>();
            List<PlayerItem> itemsByType = _inventory.GetItemsByType(EPlayerItemType.Alliance);
            for (int j = 0; j < itemsByType.Count; j++)
            {
                PlayerItemAlliance playerItemAlliance = (PlayerItemAlliance)itemsByType[j];
                playerItemsOfTypeAlliance.Add(playerItemAlliance);
                // Alliance items with no id stay in the list but get no entry here, so
                // OnAlliancesUpdated treats their id as new once one appears.
                if (!string.IsNullOrEmpty(playerItemAlliance.AllianceId))
                {
                    _allianceStates.Add(playerItemAlliance.AllianceId, playerItemAlliance.State);
                }
            }

            _allianceEventGameItems = new List<GIModel>();
            _gameItems.GetGameItemsByType(_allianceEventGameItems, GameItemType.LiveOpsEvent, null);
            // Keeps only alliance events; their ids are what UpdateLiveOpsItems asks the inventory
            // to refresh.
            _allianceEventGameItems.RemoveAll((item) => { return item as GIAllianceEvent == null; });

            InitGameItemsIds();

            // OnAlliancesUpdated compares incoming states against the _allianceStates recorded
            // above.
            this._playerAlliances = new UpToDatePlayerItemTypeList<PlayerItemAlliance>(playerItemsOfTypeAlliance, OnAlliancesUpdated, true);

            _timedEvents.Clear();
            List<PlayerItem> itemsByLiveOpsType = this._inventory.GetItemsByType(EPlayerItemType.LiveOpsEvent);
            for (int j = 0; j < itemsByLiveOpsType.Count; j++)
            {
                PlayerItemLiveOpsEvent playerItemLiveOpsEvent = itemsByLiveOpsType[j] as PlayerItemLiveOpsEvent;
                // An event counts as timed if it has a preview, start or end date, or its game
                // item has a duration; Update scans only this list for due state changes, and it
                // is built only here.
                if (playerItemLiveOpsEvent != null
                    && (playerItemLiveOpsEvent.HasPreviewDate
                    || playerItemLiveOpsEvent.HasStartDate
                    || playerItemLiveOpsEvent.HasEndDate
                    || playerItemLiveOpsEvent.GetGameItem<GILiveOpsEvent>().HasDuration))
                {
                    _timedEvents.Add(playerItemLiveOpsEvent);
                }
            }

            _isLoginSetup = false;
            _isInitialized = true;
            // Forced, so the first refresh skips the in-flight flag, the gate and the one-second
            // window.
            RequestLiveOpsEventsUpdate(true);
            MessageRouter.AddListener<LevelUpMessage>(OnLevelUp);
        }

        private void InitGameItemsIds()
        {
            _eventGameItemsIds = new List<string>(_allianceEventGameItems.Count);
            for (var index = 0; index < _allianceEventGameItems.Count; index++)
            {
                _eventGameItemsIds.Add(_allianceEventGameItems[index].Id);
            }
        }

        private void OnLevelUp(LevelUpMessage obj)
        {
            RequestLiveOpsEventsUpdate();
        }

        /// <summary>
        /// Only the first alliance item is considered. listStateHasChanged starts true, so an empty
        /// list, an empty id or a newly seen id all lead to updating alliance event states,
        /// broadcasting and requesting a refresh; a known id does so only when its stored state
        /// differs from the current one.
        /// </summary>
        private void OnAlliancesUpdated()
        {
            bool listStateHasChanged = true;
            PlayerItemAlliance playerItemAlliance = _playerAlliances == null || _playerAlliances.Count <= 0 ? null : _playerAlliances[0];
            if (playerItemAlliance != null && !string.IsNullOrEmpty(playerItemAlliance.AllianceId))
            {
                EStateInAlliance stateInAlliance;
                if (_allianceStates.TryGetValue(playerItemAlliance.AllianceId, out stateInAlliance))
                {
                    listStateHasChanged = stateInAlliance != playerItemAlliance.State;
                    if (listStateHasChanged)
                    {
                        _allianceStates[playerItemAlliance.AllianceId] = playerItemAlliance.State;
                    }
                }
                else
                {
                    _allianceStates.Add(playerItemAlliance.AllianceId, playerItemAlliance.State);
                    // A newly seen alliance also triggers an inventory refresh of the alliance
                    // event items.
                    UpdateLiveOpsItems();
                }
            }

            if (listStateHasChanged)
            {
                for (int i = 0; i < _playerEvents.Count; i++)
                {
                    if (_playerEvents[i].Type == EPlayerItemType.LiveOpsEvent)
                    {
                        PlayerItemAllianceEvent playerItemAllianceEvent = _playerEvents[i] as PlayerItemAllianceEvent;
                        if (playerItemAllianceEvent != null)
                        {
                            playerItemAllianceEvent.UpdateEventState();
                        }
                    }
                }

                MessageRouter.RaiseMessage(new LiveOpsEventsUpdatedMessage());
                // Not forced, so it is dropped while a request is in flight or within one second
                // of the last non-forced request.
                RequestLiveOpsEventsUpdate();
            }
        }

        private void OnPlayerEventsUpdated()
        {
            // Sorted before interstitial selection, so the login pick and
            // GetNextLoadedInterstitial both follow the list's sort order.
            this._playerEvents.Sort();
            this.UpdateInterstitials();
            MessageRouter.RaiseMessage(new LiveOpsEventsUpdatedMessage());
        }

        /// <summary>
        /// True when the event's state-change date (-1 meaning none) has passed on server time, but
        /// at most once per _requestRepeatInterval of Time.time per event. Example: a due event
        /// checked at Time.time 300 returns true and blocks until 420; checks before 420 return
        /// false, one at 420 or later returns true again. Once the date is no longer due, the
        /// event's cooldown entry is dropped.
        /// </summary>
        private bool IsTimedEventStateSupposedToChange(PlayerItemLiveOpsEvent timedEvent, long serverTime)
        {
            long dateToChangeState = timedEvent.GetDateToChangeState();
            bool changeState = dateToChangeState != -1L && dateToChangeState <= serverTime;
            if (changeState)
            {
                float value;
                if (_nextTimeEventsCanRequestUpdate.TryGetValue(timedEvent, out value) && value > Time.time)
                {
                    return false;
                }
                value = Time.time + _requestRepeatInterval;
                if (!_nextTimeEventsCanRequestUpdate.ContainsKey(timedEvent))
                {
                    _nextTimeEventsCanRequestUpdate.Add(timedEvent, value);
                }
                else
                {
                    _nextTimeEventsCanRequestUpdate[timedEvent] = value;
                }
            }
            else if (_nextTimeEventsCanRequestUpdate.ContainsKey(timedEvent))
            {
                _nextTimeEventsCanRequestUpdate.Remove(timedEvent);
            }

            return changeState;
        }

        /// <summary>
        /// Gate shared by Update, requests and GetPlayerEvents. TutorialFacade is resolved only
        /// after it is registered, then cached.
        /// </summary>
        private bool CanHandleEvents()
        {
            if (_clientServices == null || !_clientServices.Initialized || !ServiceFactory.Instance.HasInstance<TutorialFacade>())
            {
                return false;
            }

            if (_tutorialFacade == null)
            {
                _tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            }

            if (!_tutorialFacade.IsTutorialCompleted())
            {
                return false;
            }

            if (_stateManager.CurrentState != GameState.CityBuilder)
            {
                return false;
            }

            return true;
        }

        private void Update()
        {
            // _lastCheck collects unscaled frame time, so the rest of Update runs on the first
            // frame after about one real second, whatever the time scale.
            if (this._lastCheck < _checkTimeout)
            {
                this._lastCheck += Time.unscaledDeltaTime;
                return;
            }
            this._lastCheck = 0f;

            if (!CanHandleEvents())
            {
                return;
            }

            // Initialization waits until the gate opens, so cached services and lists exist only
            // after the tutorial is complete.
            if (!_isInitialized)
            {
                Initialize();
            }

            // _nextHeartBeat starts at 120 s, so the first heartbeat comes once Time.time passes
            // 120 and then every 60 s; on heartbeat ticks the timed-event scan is skipped.
            if (Time.time > _nextHeartBeat)
            {
                RequestLiveOpsEventsUpdate();
                _nextHeartBeat = Time.time + _heartBeatInterval;
            }
            else
            {
                long serverTime = _globalTime.ServerTime();
                bool timedEventStateChanged = false;
                // No early exit, so every due event has its cooldown stamped in the same pass and
                // one request covers them all.
                for (int index = 0; index < this._timedEvents.Count; index++)
                {
                    if (this._timedEvents[index] != null && IsTimedEventStateSupposedToChange(this._timedEvents[index], serverTime))
                    {
                        timedEventStateChanged = true;
                    }
                }

                if (timedEventStateChanged)
                {
                    RequestLiveOpsEventsUpdate();
                }
            }
        }

        /// <summary>
        /// Forced calls bypass the in-flight flag, the gate and the one-second window, and do not
        /// move _timeOutEndTime.
        /// </summary>
        private void RequestLiveOpsEventsUpdate(bool forceUpdate = false)
        {
            if (!forceUpdate)
            {
                if (_isRequestingLiveOpsEventsUpdate)
                {
                    return;
                }

                if (!CanHandleEvents())
                {
                    return;
                }

                if (Time.time < _timeOutEndTime)
                {
                    return;
                }

                _timeOutEndTime = Time.time + _requestTimeOutDuration;
            }

            // The inventory's completion callback clears the in-flight flag that blocks further
            // non-forced requests.
            _inventory.RequestLiveOpsEventsUpdate(() => { StopWaitingRequest(); });
            _isRequestingLiveOpsEventsUpdate = true;
        }

        private void StopWaitingRequest()
        {
            _isRequestingLiveOpsEventsUpdate = false;
        }

        /// <summary>
        /// Returns the live list instance itself rather than a copy, or a shared empty list while
        /// the gate is closed, so changes made by a caller reach the service's own state.
        /// </summary>
        public List<PlayerItemLiveOpsEvent> GetPlayerEvents()
        {
            if (!CanHandleEvents())
            {
                return _emptyEventList;
            }

            return _playerEvents;
        }

        /// <summary>
        /// Refreshes by the alliance event ids gathered in InitGameItemsIds.
        /// </summary>
        public void UpdateLiveOpsItems()
        {
            _clientServices.Get<IPlayerInventory>().RefreshItemByUniqueId(_eventGameItemsIds, null);
        }

        /// <summary>
        /// Set only during login setup and not reset by this class, so only one interstitial is
        /// chosen at login per instance.
        /// </summary>
        private string _loginInterstitialId;
        private bool _isLoginSetup;

        /// <summary>
        /// Session-only memory; the count that persists across sessions lives in PlayerPrefs.
        /// </summary>
        private readonly HashSet<string> _interstitialEventIdsShownThisSession = new HashSet<string>();
        private readonly HashSet<string> _interstitialEventIdsIgnoredThisSession = new HashSet<string>();

        /// <summary>
        /// An interstitial sits in at most one of these: LoadInterstitial adds it to the loading
        /// set and OnInterstitialLoaded moves it to the loaded map.
        /// </summary>
        private readonly HashSet<Interstitial> _interstitialsLoading = new HashSet<Interstitial>();
        private readonly Dictionary<Interstitial, IAssetHandle> _loadedInterstitials =
            new Dictionary<Interstitial, IAssetHandle>();

        /// <summary>
        /// The PlayerPrefs key is the event id plus this suffix; with the session set, each event's
        /// interstitial can load at most twice in total and once per session.
        /// </summary>
        private const string _eventAppearancesKeySuffix = "_EVENT_APPEARANCES";
        private const int _maxEventAppearances = 2;

        /// <summary>
        /// Valid while some event that has not ended uses this interstitial as its merchandising.
        /// </summary>
        private bool IsInterstitialValid(Interstitial interstitial)
        {
            for (int i = 0; i < _playerEvents.Count; i++)
            {
                var playerEvent = _playerEvents[i];
                if (playerEvent.GetGameItem<GILiveOpsEvent>().GetMerchandising<Interstitial>() == interstitial
                    && playerEvent.GetCurrentState() != ELiveOpsEventState.End)
                {
                    return true;
                }
            }

            return false;
        }

        private void UpdateInterstitials()
        {
            // Dropping a loading entry makes OnInterstitialLoaded unload that asset when it
            // arrives.
            _interstitialsLoading.RemoveWhere(interstitial => !IsInterstitialValid(interstitial));

            // Collected first because a Dictionary cannot be modified while it is being
            // enumerated.
            HashSet<Interstitial> unloadedInterstitials = new HashSet<Interstitial>();
            foreach (var pair in _loadedInterstitials)
            {
                var interstitial = pair.Key;
                if (!IsInterstitialValid(interstitial))
                {
                    unloadedInterstitials.Add(interstitial);
                }
            }

            foreach (var interstitial in unloadedInterstitials)
            {
                _loadedInterstitials.Remove(interstitial);
            }

            for (int i = 0; i < _playerEvents.Count; i++)
            {
                var playerEvent = _playerEvents[i];
                if (playerEvent.GetCurrentState() == ELiveOpsEventState.End)
                {
                    continue;
                }

                var gameItem = playerEvent.GetGameItem<GILiveOpsEvent>();
                var interstitial = gameItem.GetMerchandising<Interstitial>();
                if (interstitial == null)
                {
                    continue;
                }

                string eventId = gameItem.Id;
                bool hasAppearancesLeft = DoesInterstitialHaveRemainingAppearancesLeft(gameItem.Id);
                // An interstitial is loaded only if it has appearances left, is neither loading
                // nor loaded, and its event was not set aside at login.
                if (hasAppearancesLeft
                    && !_interstitialsLoading.Contains(interstitial)
                    && !_loadedInterstitials.ContainsKey(interstitial)
                    && !_interstitialEventIdsIgnoredThisSession.Contains(eventId))
                {
                    // At login only the first eligible event gets its interstitial loaded; every
                    // later one is ignored for the rest of the session.
                    if (_isLoginSetup)
                    {
                        if (string.IsNullOrEmpty(_loginInterstitialId))
                        {
                            _loginInterstitialId = eventId;
                            LoadInterstitial(interstitial);
                        }
                        else
                        {
                            _interstitialEventIdsIgnoredThisSession.Add(eventId);
                        }
                    }
                    else
                    {
                        LoadInterstitial(interstitial);
                    }
                }
            }
        }

        private void LoadInterstitial(Interstitial interstitial)
        {
            // Marked before the asynchronous call so a repeated UpdateInterstitials does not start
            // a second load of the same interstitial.
            _interstitialsLoading.Add(interstitial);

            var assetRule = ServiceFactory.Instance.Resolve<AssetFacade>().GetMerchandisingAsset(
                interstitial,
                EAssetType.Model
            );

            AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(
                assetRule,
                (assetHandle) => { OnInterstitialLoaded(assetHandle, interstitial); },
                string.Empty
            );
        }

        private void OnInterstitialLoaded(IAssetHandle asset, Interstitial interstitial)
        {
            if (!_interstitialsLoading.Contains(interstitial))
            {
                //if this event disappared while the asset was loading
                asset.Unload();
                return;
            }

            // A second result for an interstitial that already has a handle is released.
            if (_loadedInterstitials.ContainsKey(interstitial))
            {
                asset.Unload();
                return;
            }

            _interstitialsLoading.Remove(interstitial);
            _loadedInterstitials.Add(interstitial, asset);

            // Once the handle is stored, an INTERSTITIAL_POPUP state change is queued on
            // QueueService.
            ChangeStateCallbackQueueCommand addToHalfTimeCommand = new ChangeStateCallbackQueueCommand("INTERSTITIAL_POPUP", null);
            ServiceFactory.Instance.Resolve<QueueService>().Enqueue(addToHalfTimeCommand, true);
        }

        /// <summary>
        /// Returns the first event, in list order, that has not ended and whose interstitial is
        /// loaded. If none is loaded, Value is null and Key is the interstitial of the last
        /// non-ended event checked, possibly null, so Value is the field that tells success.
        /// </summary>
        public KeyValuePair<Interstitial, IAssetHandle> GetNextLoadedInterstitial()
        {
            if (!_isInitialized)
            {
                Initialize();
            }

            Interstitial selectedInterstitial = null;
            IAssetHandle selectedInterstitialAssetPrefab = null;

            for (int i = 0; i < _playerEvents.Count; i++)
            {
                var playerEvent = _playerEvents[i];
                if (playerEvent.GetCurrentState() == ELiveOpsEventState.End)
                {
                    continue;
                }

                selectedInterstitial = playerEvent.GetGameItem<GILiveOpsEvent>().GetMerchandising<Interstitial>();
                if (selectedInterstitial == null)
                {
                    continue;
                }

                if (_loadedInterstitials.TryGetValue(selectedInterstitial, out selectedInterstitialAssetPrefab))
                {
                    break;
                }
            }

            return new KeyValuePair<Interstitial, IAssetHandle>(selectedInterstitial, selectedInterstitialAssetPrefab);
        }

        private bool DoesInterstitialHaveRemainingAppearancesLeft(string eventId)
        {
            // PlayerPrefs.GetInt gives 0 for a missing key. Example: a stored count of 1 with no
            // showing this session gives true; a count of 2 gives false.
            int totalAppearances = PlayerPrefs.GetInt(GetInterstitialAppearancesKey(eventId));
            return totalAppearances < _maxEventAppearances && !_interstitialEventIdsShownThisSession.Contains(eventId);
        }

        /// <summary>
        /// Records a showing in the session set and in the persisted count, then releases that
        /// event's loaded asset if there is one.
        /// </summary>
        public void ConfirmInterstitialAppearance(string eventId)
        {
            _interstitialEventIdsShownThisSession.Add(eventId);

            string key = GetInterstitialAppearancesKey(eventId);
            int totalAppearances = PlayerPrefs.GetInt(key);
            PlayerPrefs.SetInt(key, ++totalAppearances);

            // Looked up with GameItemType.Unknown; if no item matches, the method stops after the
            // count is saved.
            GILiveOpsEvent gameItem = _gameItems.GetGameItemById<GILiveOpsEvent>(eventId, GameItemType.Unknown);
            if (gameItem == null)
            {
                return;
            }

            Interstitial interstitial = gameItem.GetMerchandising<Interstitial>();
            IAssetHandle assetHandle;
            if (!_loadedInterstitials.TryGetValue(interstitial, out assetHandle))
            {
                return;
            }
            _loadedInterstitials.Remove(interstitial);
            assetHandle.Unload();
        }

        private static string GetInterstitialAppearancesKey(string eventId)
        {
            return eventId + _eventAppearancesKeySuffix;
        }

        private UpToDatePlayerItemTypeList<PlayerItemLiveOpsEvent> _playerEvents;

        /// <summary>
        /// Minimum spacing, in Time.time seconds, between non-forced requests.
        /// </summary>
        private const float _requestTimeOutDuration = 1;
        private float _timeOutEndTime;

        private const float _heartBeatInterval = 60;
        /// <summary>
        /// Starts at _requestRepeatInterval, so no heartbeat fires during the first 120 s.
        /// </summary>
        private float _nextHeartBeat = _requestRepeatInterval;

        private bool _isInitialized;

        private UpToDatePlayerItemTypeList<PlayerItemAlliance> _playerAlliances;
        private List<GIModel> _allianceEventGameItems;
        private List<string> _eventGameItemsIds;

        private Dictionary<string, EStateInAlliance> _allianceStates = new Dictionary<string, EStateInAlliance>();

        private readonly List<PlayerItemLiveOpsEvent> _timedEvents = new List<PlayerItemLiveOpsEvent>();
        private readonly List<PlayerItemLiveOpsEvent> _emptyEventList = new List<PlayerItemLiveOpsEvent>();
        /// <summary>
        /// Keyed by event object; an entry stays only while that event's state date is due.
        /// </summary>
        private readonly Dictionary<PlayerItemLiveOpsEvent, float> _nextTimeEventsCanRequestUpdate = new Dictionary<PlayerItemLiveOpsEvent, float>();

        private bool _isRequestingLiveOpsEventsUpdate;

        private IPlayerInventory _inventory;
        private BaseGameItemService _gameItems;
        private IGlobalTime _globalTime;
        private ClientServices _clientServices;
        private PepeStateManager _stateManager;
        private TutorialFacade _tutorialFacade;

        private const float _checkTimeout = 1f;
        private float _lastCheck;

        private const float _requestRepeatInterval = 2 * 60;
    }

    /// <summary>
    /// Carries no data; raised whenever the event list changes or alliance changes alter event
    /// states.
    /// </summary>
    public class LiveOpsEventsUpdatedMessage
    {
    }
}
