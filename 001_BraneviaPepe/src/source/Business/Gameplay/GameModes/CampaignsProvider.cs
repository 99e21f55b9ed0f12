/*
 * Builds the list of campaigns the player can see, filtered by group flags and sorted.
 * GetCampaignList appends the matching campaigns from the battle mode facade and collects the
 * player's live-ops events that carry a campaign event item. It then records each listed
 * campaign's event priority in place of the campaign's own. The sort puts enabled campaigns first
 * and lower priority values ahead. Both member collections are cleared and refilled on each call,
 * so calls must not overlap.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents;
using Frictionless;

namespace Branevia.Pepe.source.Business.Gameplay.GameModes
{
    public class CampaignsProvider
    {
        [Flags]
        public enum ECampaignGroupFlags
        {
            DailyGoals = 1 << 0,
            Fixed = 1 << 1,
            Event = 1 << 2,
            /// <summary>
            /// All is 15, which covers every named bit (1, 2 and 4) plus 8.
            /// </summary>
            All = 15,
        }
        
        private readonly List<PlayerItemLiveOpsEvent> _loEventList;
        private readonly Dictionary<CampaignInfo, int> _priorityDictionary;

        public CampaignsProvider()
        {
            _loEventList = new List<PlayerItemLiveOpsEvent>();
            _priorityDictionary = new Dictionary<CampaignInfo, int>();
        }
        
        private void GetAvailableCampaigns(ECampaignGroupFlags campaignGroupFlags, List<CampaignInfo> resultList,
            LiveOpsEventFacade liveOpsEventFacade,
            BattleModeFacade battleModesFacade) {
            foreach (CampaignInfo campaign in battleModesFacade.Campaigns) {
                // && binds tighter than ||, so each flag is tested together with its own
                // availability check. A campaign that matches several requested groups is added
                // once; for example, a fixed campaign requested with Fixed | Event is added a
                // single time.
                if ((campaignGroupFlags & ECampaignGroupFlags.Event) != 0 &&
                    CampaignInfo.IsAvailableEventCampaign(campaign, liveOpsEventFacade) ||
                    (campaignGroupFlags & ECampaignGroupFlags.Fixed) != 0 &&
                    CampaignInfo.IsAvailableFixedCampaign(campaign) ||
                    (campaignGroupFlags & ECampaignGroupFlags.DailyGoals) != 0 &&
                    CampaignInfo.IsAvailableDailyCampaign(campaign)) {
                    resultList.Add(campaign);
                }
            }
        }
        
        /// <summary>
        /// Returns the first event whose item names the campaign; later events for the same
        /// campaign are ignored.
        /// </summary>
        private GICampaignEvent GetCampaignEvent(string campaignId) {
            foreach (PlayerItemLiveOpsEvent loEvent in _loEventList) {
                GICampaignEvent campaignEvent = loEvent.GetGameItem<GICampaignEvent>();
                if (campaignEvent != null && campaignEvent.CampaignId == campaignId) {
                    return campaignEvent;
                }
            }

            return null;
        }
        
        /// <summary>
        /// The caller's list is not cleared, so campaigns are appended to whatever it already
        /// holds, and the sort covers the whole list.
        /// </summary>
        public void GetCampaignList(ECampaignGroupFlags campaignType, List<CampaignInfo> campaignInfoList) {
            _loEventList.Clear();
            _priorityDictionary.Clear();

            LiveOpsEventFacade liveOpsEventFacade = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();
            BattleModeFacade battleModesFacade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
            GetAvailableCampaigns(campaignType, campaignInfoList, liveOpsEventFacade, battleModesFacade);
            
            liveOpsEventFacade.GetPlayerEventsNonAlloc(ELiveOpsEventState.Unknown, _loEventList);
            _loEventList.RemoveAll(i => i.GetGameItem<GICampaignEvent>() == null);
            
            foreach (var campaign in campaignInfoList) {
                var campaignEvent = GetCampaignEvent(campaign.CampaignId);
                if (campaignEvent != null) {
                    // The event's priority replaces the campaign's own priority for sorting,
                    // during this call only.
                    _priorityDictionary[campaign] = campaignEvent.Priority;
                }
            }
            campaignInfoList.Sort(CampaignComparer);
        }

        /// <summary>
        /// Enabled campaigns sort before disabled ones, then by ascending priority. For example,
        /// with two enabled campaigns of priority 3, one of which has an event priority of 2, the
        /// event campaign comes first. Equal priorities return 0, and List.Sort does not keep their
        /// original order.
        /// </summary>
        private int CampaignComparer(CampaignInfo x, CampaignInfo y) {
            if (x.Status.Enabled != y.Status.Enabled) {
                return x.Status.Enabled ? -1 : 1;
            }
            
            if (!_priorityDictionary.TryGetValue(x, out int priorityX)) {
                priorityX = x.Priority;
            }
            
            if (!_priorityDictionary.TryGetValue(y, out int priorityY)) {
                priorityY = y.Priority;
            }
            
            if (priorityX != priorityY) {
                return priorityX > priorityY ? 1 : -1;
            }
            
            return 0;
        }
    }
}
