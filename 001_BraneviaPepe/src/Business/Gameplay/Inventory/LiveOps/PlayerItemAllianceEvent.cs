/*
 * Wraps an alliance crate live-ops event and recomputes its state from the player's alliance
 * inventory item each time GetCurrentState is called. UpdateEventState runs ordered checks on the
 * base's original and current state. Missing alliance data ends the event, and a Preview original
 * state stays Preview. A Started event moves to Claim when the alliance reaches max score over the
 * reward tiers, and a Claim ends once it is claimed. The claimed flag comes from the server, and a
 * separate forced flag is set by ForceClaimedState; Copy takes the claimed flag and clears the
 * forced one.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps.Alliance;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Player.Config.Liveops.Event;

namespace Branevia.Pepe.Business.Gameplay.Inventory.LiveOps
{
    public class PlayerItemAllianceEvent : PlayerItemLiveOpsEvent
    {
        private bool _hasClaimed;
        /// <summary>
        /// Set only by ForceClaimedState and cleared by Copy.
        /// </summary>
        private bool _hasClaimedBeenForced;
        /// <summary>
        /// Built once from the event game item's reward keys on the first Started evaluation, then
        /// reused.
        /// </summary>
        private List<int> _tierList;

        /// <summary>
        /// The base receives a plain TPlayerLiveOpsEvent built from the shared fields; only
        /// ClaimState is read separately.
        /// </summary>
        public PlayerItemAllianceEvent(TPlayerAllianceCrateLiveOpsEvent obj) 
            : base( new TPlayerLiveOpsEvent()
            {
                Id = obj.Id,
                State = obj.State,
                StartDate = obj.StartDate,
                StartedDate = obj.StartedDate,
                PreviewDelta = obj.PreviewDelta,
                EndDate = obj.EndDate,
                LiveopsEventId = obj.LiveopsEventId,
                ClaimDate = obj.ClaimDate
            })
        {
            _hasClaimed = obj.ClaimState == TEAllianceCrateClaimState.Claimed;
        }
        
        public override ELiveOpsEventState GetCurrentState()
        {
            UpdateEventState();

            return base.GetCurrentState();
        }

        public void UpdateEventState()
        {
            var allianceItem = ServiceFactory.Instance.Resolve<InventoryFacade>().GetItemsByType(EPlayerItemType.Alliance);
            // With no alliance item the event ends at once, and none of the later checks run.
            if (allianceItem == null || allianceItem.Count == 0)
            {
                _currentState = ELiveOpsEventState.End;
                return;
            }

            //retrieve the game item by id
            var allianceInfo = allianceItem[0] as PlayerItemAlliance;
            var allianceEventGameItem = GetGameItem<GIAllianceEvent>();

            //look after this event into the PlayerItemAlliance object
            SharedItemAllianceEvent filteredEvent = allianceInfo.Events.Find(item => item.EventId == allianceEventGameItem.Id);

            // Later steps can override this End, because the Started check below searches by
            // ItemId rather than by the game item Id.
            if (filteredEvent == null && _originalState != ELiveOpsEventState.Preview && _currentState != ELiveOpsEventState.End)
            {
                _currentState = ELiveOpsEventState.End;
            }
            
            if (_originalState == ELiveOpsEventState.Preview && _currentState != ELiveOpsEventState.Preview)
            {
                _currentState = ELiveOpsEventState.Preview;
            }

            if (_originalState == ELiveOpsEventState.Started)
            {
                if (_tierList == null)
                {
                    _tierList = new List<int>(allianceEventGameItem.Rewards.Keys);
                }
                
                SharedItemAllianceEvent specificEvent = null;
                for (var i=0; i<allianceInfo.Events.Count; i++)
                {
                    SharedItemAllianceEvent item = allianceInfo.Events[i];
                    if (item.EventId == ItemId)
                    {
                        specificEvent = item;
                        break;
                    }
                }

                if (specificEvent != null && ServiceFactory.Instance.Resolve<AllianceFacade>().IsAllianceEventOnMaxScore(specificEvent, _tierList))
                {
                    _currentState = ELiveOpsEventState.Claim;
                }
            }

            // E.g. with original state Started, max score reached and _hasClaimed true, the state
            // moves to Claim above and then to End here.
            if (_currentState == ELiveOpsEventState.Claim)
            {
                if (_hasClaimed || _hasClaimedBeenForced)
                {
                    if (_currentState != ELiveOpsEventState.End)
                    {
                        _currentState = ELiveOpsEventState.End;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the last computed _currentState without recomputing it.
        /// </summary>
        public override long GetDateToChangeState()
        {
            switch (_currentState)
            {
                case ELiveOpsEventState.Started:
                {
                    return ClaimDate;
                }
                case ELiveOpsEventState.Claim:
                {
                    return EndDate;
                }
            }
            return base.GetDateToChangeState();
        }

        public override void Copy(PlayerModel src)
        {
            base.Copy(src);

            PlayerItemAllianceEvent allianceEvent = src as PlayerItemAllianceEvent;
            if (allianceEvent == null)
            {
                return;
            }

            this._hasClaimed = allianceEvent._hasClaimed;
            _hasClaimedBeenForced = false;
        }

        public void ForceClaimedState()
        {
            _hasClaimedBeenForced = true;
        }
    }
}
