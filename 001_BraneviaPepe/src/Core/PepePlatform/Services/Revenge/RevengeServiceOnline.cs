/*
 * Keeps the local view of the player's crate contests in step with the server and reports changes
 * through the message router. Initialize asks for the stolen crate history and, once buildings
 * exist in the inventory, flags the affected banks and sets the service Ready. AfterInitialize
 * seeds a per-crate snapshot and schedules GetRevengeList every 60 seconds. Each refresh,
 * throttled to once per 30 seconds and skipped during a raid, fetches crates from the inventory
 * and compares them with the snapshot, raising Modify for changed crates and Remove for crates no
 * longer listed. Per-bank stolen crate lookups run separately and report through callbacks.
 */
using Pepe.Client.Services;
using Pepe.Client.Services.Service.Prank;
using Pepe.Client.Services.Transport.Battle.StolenCrateHistory;
using System;
using System.Collections;
using UnityEngine;
using Branevia.Pepe.Core.PepePlatform.Errors;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Revenge;
using Facade = Branevia.Pepe.Core.PepePlatform.Facade;
using PepeInventory = Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Util;
using Pepe.Client.Services.Common.Model.Response;
using Branevia.Pepe.Core.PepePlatform.Services.Matchmaking.V1;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Common;
using Frictionless;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;

namespace Branevia.Pepe.Core.PepePlatform.Services.Revenge
{
    public class RevengeServiceOnline : IRevengeService
    {
        private TimeSpan _initializeTime;
        /// <summary>
        /// Time.realtimeSinceStartup of the last crate refresh, or of the last refresh skipped
        /// during a raid; starting at 0 lets the first call go through once 30 seconds have passed
        /// since startup.
        /// </summary>
        private float _lastRequest = 0;
        private const float _requestInterval = 30.0f;

        /// <summary>
        /// Last seen state of each crate, keyed by PlayerItemId; UpdateCrateState compares against
        /// it. Entries are never removed, and an invalidated entry stays as Unknown.
        /// </summary>
        private Dictionary<string, CrateStateHolder> _crateState;

        public RevengeServiceOnline(ClientServices pParent) : base(pParent)
        {
        }

        public override void Initialize()
        {
            DateTime previousTime = DateTime.Now;

            _crateState = new Dictionary<string, CrateStateHolder>();

            AnalyticsInitSuccess = true;
            AnalyticsInitComplete = true;

            _initializeTime = DateTime.Now - previousTime;

            // Only the success callback is passed, so the service becomes Ready only when this
            // history request succeeds.
            GetStolenCrateHistory request = new GetStolenCrateHistory(new TGetStolenCrateHistoryRequest
            {
                PlayerId = AccountSystem.Instance.Owner,
            }, null, null, GetBankHistorySuccess);

            PepePlatformFacade.Instance().MakeRequest(request, false);
        }

        private void GetBankHistorySuccess(ParsedServiceResponse<TGetStolenCrateHistoryResponse> parsedResponse)
        {
            EventProxy.StartCoroutine(GetBankHistorySuccessCR(parsedResponse));
        }

        private IEnumerator GetBankHistorySuccessCR(ParsedServiceResponse<TGetStolenCrateHistoryResponse> parsedResponse) {
            var inventory = _parent.Get<IPlayerInventory>();

            // The history marks bank buildings, so this waits one frame at a time until the
            // inventory holds Building items; until then the service does not reach Ready.
            while (!inventory.HasType(Business.Gameplay.Inventory.Enumerations.EPlayerItemType.Building)) {
                yield return null;
            }

            inventory.CacheUpdate(parsedResponse, true);
            Facade.EventLeaderboard.EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedResponse.EventLeaderboardsDeltas);

            var stolenCrates = parsedResponse.ServiceResponse.StolenCrates;
            if (stolenCrates != null)
            {
                // Each key of StolenCrates is looked up as a player item id, and only bank
                // buildings get flagged.
                foreach (var pair in stolenCrates)
                {
                    var item = inventory.GetItemByPlayerItemId(pair.Key) as Business.Gameplay.Inventory.PlayerItemBuildingBank;
                    if (item != null)
                    {
                        item.HadCrateStolen = true;
                    }
                }
            }

            Status = EStatus.Ready;
        }

        public override void AfterInitialize()
        {
            // DateTime.Now.Millisecond is 0–999 of the current second, not a timestamp.
            Facade.AnalyticsManager.Instance.AddRevengeServiceInitialization(AnalyticsInitSuccess, (long)this._initializeTime.TotalMilliseconds, DateTime.Now.Millisecond);
            // The first call stores every current crate as a new entry without raising messages,
            // so later refreshes report only changes from this baseline.
            List<PepeInventory.PlayerItem> items = _parent.Get<IPlayerInventory>().GetItemsByType(Business.Gameplay.Inventory.Enumerations.EPlayerItemType.Crate);
            UpdateCrateState(items);

            ServiceFactory.Instance.Resolve<ActionScheduler>().ScheduleAction(
                "revenge_service",
                "revenge_service",
                60d,
                GetRevengeList,
                true,
                true);
        }

        public override void GetRevengeList()
        {
            // With the 60 second schedule this check normally passes; it only blocks calls that
            // come sooner, e.g. a manual call 10 seconds after a refresh.
            if (Time.realtimeSinceStartup - _lastRequest > _requestInterval)
            {
                bool isInRaid = _parent.Get<BaseMatchmakingService>().IsInRaid;
                if (isInRaid)
                {
                    // In a raid no request is sent, but the timer is reset, so the next attempt
                    // waits at least another 30 seconds.
                    _lastRequest = Time.realtimeSinceStartup;
                }
                else
                {
                    RequestCratesList();
                }
            }
        }

        public override void GetBankStolenCrateEntry(Facade.BankSlotStatus bankSlotStatus, string playerId, string bankId, Action<BankStolenCrateEntryResult> successCallback, Action<ErrorResponse> errorCallback = null)
        {
            // The lambdas keep the player, bank and slot status with each callback, since the
            // response alone does not carry the slot status.
            var request = new GetBankStolenCrateEntry(new TGetBankStolenCrateHistoryRequest {
                PlayerId = playerId,
                BankId = bankId            
            },
            null,
            err => OnGetBankStolenCrateError(err, playerId, bankId, errorCallback),
            response => OnGetBankStolenCrateEntrySuccess(bankSlotStatus, playerId, bankId, response, successCallback));
            
            PepePlatformFacade.Instance().MakeRequest(request, false);
        }

        private void OnGetBankStolenCrateEntrySuccess(Facade.BankSlotStatus bankSlotStatus, string playerId, string bankId, ParsedServiceResponse<TGetBankStolenCrateHistoryResponse> response, Action<BankStolenCrateEntryResult> successCallback)
        {
            _parent.Get<IPlayerInventory>().CacheUpdate(response, true);
            Facade.EventLeaderboard.EventLeaderboardDeltaDispatcher.Instance.Dispatch(response.EventLeaderboardsDeltas);

            // No thief info or no defenders list means the bank no longer counts as robbed, so its
            // flag is cleared; bankId serves here as the inventory item id.
            if (response.ServiceResponse.ThiefInfo == null || response.ServiceResponse.ThiefInfo.ThiefDefenders == null) {
                var item = _parent.Get<IPlayerInventory>().GetItemByPlayerItemId(bankId) as Business.Gameplay.Inventory.PlayerItemBuildingBank;
                if (item != null) {
                    item.HadCrateStolen = false;
                }
            }

            if (successCallback != null) {
                successCallback.Invoke(new BankStolenCrateEntryResult(bankSlotStatus, playerId, bankId, response.ServiceResponse));
            }
        }

        private void OnGetBankStolenCrateError(ErrorResponse errorResponse, string playerId, string bankId, Action<ErrorResponse> errorCallback)
        {
            Debug.LogErrorFormat("[MatchmakingServiceOnline.OnGetBankStolenCrateError()] GetBankStolenCrateEntry request failed! | PlayerId = {0} | BankId = {1} | errorResponse.Code = {2} | errorResponse.Type = {3}", playerId, bankId, errorResponse.Code, errorResponse.customError?.Type);

            // The failure is mapped to a crate-group service error and reported as critical before
            // the caller's own callback runs.
            BaseServiceError serviceError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Crate, errorResponse);
            NotifyCriticalError(serviceError);

            if (errorCallback != null)
            {
                errorCallback(errorResponse);
            }
        }

        public override void RequestCratesList()
        {
            _parent.Get<IPlayerInventory>().UpdateCrates(UpdateCrateState);
            // The timestamp marks when the request was sent, not when the crates arrive.
            this._lastRequest = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Works in two passes. The first marks every listed crate as visited and raises Modify for
        /// changed ones. The second sweeps the snapshot: a tracked entry not visited this round is
        /// gone, so it is invalidated and its inventory crate is reset and reported with Remove.
        /// </summary>
        private void UpdateCrateState(List<PepeInventory.PlayerItem> list)
        {
            bool needsTrophiesUpdate = false;

            for (int i = 0; i < list.Count; i++)
            {
                var crate = list[i] as PepeInventory.PlayerItemCrate;

                if (crate != null)
                {
                    CrateStateHolder state;
                    if (_crateState.TryGetValue(crate.PlayerItemId, out state))
                    {
                        // IsDifferentFrom also sets Visited, which the sweep below depends on, so
                        // it must run for every known crate even if nothing changed.
                        if (state.IsDifferentFrom(crate))
                        {
                            if (crate.ContestState == PepeInventory.ECrateContestState.RevengeAvailable)
                            {
                                // Trophies are refreshed once after the loop, however many crates
                                // turned RevengeAvailable.
                                needsTrophiesUpdate = true;
                            }

                            state.Update(crate);

                            CrateContestProxy.UpdateContestState(ECrateContestUpdateReason.Modify, crate, state.LocalBankId);
                        }
                    }
                    else
                    {
                        // A new crate starts visited and raises no message.
                        this._crateState.Add(crate.PlayerItemId, new CrateStateHolder(crate));
                    }
                }
            }

            if (needsTrophiesUpdate)
            {
                _parent.Get<IPlayerInventory>().UpdateTrophies(null);
            }

            // Only fields of the holder objects change here, not the dictionary, so changing them
            // inside the foreach is allowed.
            foreach (var pair in _crateState)
            {
                var crateState = pair.Value;

                // Entries already Unknown were removed on an earlier sweep and are skipped, so
                // Remove is raised once per disappearance; if the crate comes back, its differing
                // state raises Modify.
                if (crateState.ContestState != PepeInventory.ECrateContestState.Unknown)
                {
                    if (crateState.Visited)
                    {
                        // Clearing the flag makes the next refresh show again whether the crate is
                        // still listed.
                        crateState.Visited = false;
                        continue;
                    }

                    // Setting Unknown keeps the next sweeps from raising Remove again for this
                    // crate.
                    crateState.Invalidate();

                    var crateRemoved = _parent.Get<IPlayerInventory>().GetItemByPlayerItemId(pair.Key) as PepeInventory.PlayerItemCrate;
                    if (crateRemoved != null)
                    {
                        crateRemoved.State = PepeInventory.ECrateState.Unknown;
                        crateRemoved.ContestState = PepeInventory.ECrateContestState.Unknown;

                        CrateContestProxy.UpdateContestState(ECrateContestUpdateReason.Remove, crateRemoved,
                            crateState.LocalBankId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Snapshot of the crate fields that UpdateCrateState compares, plus the local bank it is tied
    /// to and the visited flag used by the sweep.
    /// </summary>
    class CrateStateHolder
    {
        public string LocalBankId;
        public PepeInventory.ECrateState CrateState;
        public PepeInventory.ECrateContestState ContestState;
        public bool Visited;
        public string OwnerId;

        public CrateStateHolder(PepeInventory.PlayerItemCrate crate)
        {
            UpdateBankId(crate);

            CrateState = crate.State;
            ContestState = crate.ContestState;
            Visited = true;
            OwnerId = crate.OwnerId;
        }

        private void UpdateBankId(PepeInventory.PlayerItemCrate crate)
        {
            // The local bank is the owner's bank when the local account owns the crate, otherwise
            // the contestant's bank.
            LocalBankId = crate.OwnerId == AccountSystem.Instance.Owner
                ? crate.OwnerInfo.PlayerBankId
                : crate.ContestantInfo.PlayerBankId;
        }

        public bool IsDifferentFrom(PepeInventory.PlayerItemCrate crate)
        {
            Visited = true;

            return (CrateState != crate.State || ContestState != crate.ContestState || OwnerId != crate.OwnerId);
        }

        public void Update(PepeInventory.PlayerItemCrate crate)
        {
            // Once a bank id is known it is kept; it is only filled in if it is still empty.
            if (String.IsNullOrEmpty(LocalBankId))
            {
                UpdateBankId(crate);
            }

            Visited = true;
            ContestState = crate.ContestState;
            CrateState = crate.State;
            OwnerId = crate.OwnerId;
        }

        /// <summary>
        /// Visited is set so the entry looks handled, and the Unknown contest state makes later
        /// sweeps skip it.
        /// </summary>
        public void Invalidate()
        {
            Visited = true;
            CrateState = PepeInventory.ECrateState.Unknown;
            ContestState = PepeInventory.ECrateContestState.Unknown;
        }
    }

    /// <summary>
    /// Payload of the router message: the crate that changed and the local bank it belongs to.
    /// </summary>
    public class CrateContestStateChangedMessage
    {
        public PepeInventory.PlayerItemCrate Crate;
        public string LocalBankId;
    }
}
