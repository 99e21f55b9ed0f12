/*
 * Keeps the list of event-group campaigns from CampaignsProvider and treats the first one as the
 * main event campaign for home-screen widgets. Campaign update messages from MessageRouter make it
 * rebuild the list at once when the event has subscribers. With no subscribers it only sets a
 * dirty flag, and GetMainEventCampaign or GetProgresCampaigns then rebuild lazily before
 * answering. Each rebuild raises OnEventCampaignsChanged with the new main campaign, which can be
 * null when no event campaign exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.UI.GameModes.Campaign;
using Branevia.Pepe.Core.PepePlatform.Services.BattleMode;
using Branevia.Pepe.source.Business.Gameplay.GameModes;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.EventCampaign
{
    public class EventCampaignController
    {
        /// <summary>
        /// Reused buffer that UpdateCampaignsList clears and the provider fills, so its order
        /// decides which campaign becomes main.
        /// </summary>
        private readonly List<CampaignInfo> _availableEventCampaigns;
        private readonly CampaignsProvider _provider;

        private CampaignInfo _mainEventCampaign;

        /// <summary>
        /// Starts true, so the first getter call fetches the list even if no update message has
        /// arrived yet.
        /// </summary>
        private bool _needToUpdate;

        public event Action<CampaignInfo> OnEventCampaignsChanged;

        public EventCampaignController()
        {
            _provider = new CampaignsProvider();
            _availableEventCampaigns = new List<CampaignInfo>();
            _needToUpdate = true;

            MessageRouter.AddListener<CampaignUpdatedMessage>(OnCampaignUpdateMessage);
            MessageRouter.AddListener<CampaignsListUpdatedMessage>(OnCampaignListUpdateMessage);
        }

        public bool HasMultipleEventCampaigns()
        {
            return _availableEventCampaigns.Count > 1;
        }


        /// <summary>
        /// A rebuild is deferred when nobody subscribes, because nothing could be told about it and
        /// the next getter will catch up.
        /// </summary>
        private void OnCampaignListUpdateMessage(CampaignsListUpdatedMessage obj)
        {
            if (OnEventCampaignsChanged == null)
            {
                _needToUpdate = true;
            }
            else
            {
                UpdateCampaignsList();
            }
        }

        private void OnCampaignUpdateMessage(CampaignUpdatedMessage obj)
        {
            if (OnEventCampaignsChanged == null)
            {
                _needToUpdate = true;
            }
            else
            {
                UpdateCampaignsList();
            }
        }

        /// <summary>
        /// Sums stars across every event campaign, not just the main one; for example campaigns at
        /// 3/9 and 5/6 give currentProgress 8 and totalStars 15, and an empty list gives 0/0.
        /// </summary>
        public void GetProgresCampaigns(out int currentProgress, out int totalStars)
        {
            if (_needToUpdate)
            {
                UpdateCampaignsList();
            }

            currentProgress = 0;
            totalStars = 0;
            foreach (var availableEventCampaign in _availableEventCampaigns)
            {
                currentProgress += availableEventCampaign.EarnedStars;
                totalStars += availableEventCampaign.TotalStars;
            }
        }

        public CampaignInfo GetMainEventCampaign()
        {
            if (_needToUpdate)
            {
                UpdateCampaignsList();
            }

            return _mainEventCampaign;
        }

        private void SetNewMainCampaign(CampaignInfo campaignInfo)
        {
            _mainEventCampaign = campaignInfo;

            if (OnEventCampaignsChanged != null)
            {
                OnEventCampaignsChanged(_mainEventCampaign);
            }
        }

        /// <summary>
        /// The flag is cleared before fetching, and the event fires on every rebuild even when the
        /// main campaign is unchanged, so listeners must tolerate repeated calls with the same
        /// value.
        /// </summary>
        private void UpdateCampaignsList()
        {
            _needToUpdate = false;
            _availableEventCampaigns.Clear();
            _provider.GetCampaignList(CampaignsProvider.ECampaignGroupFlags.Event, _availableEventCampaigns);
            var mainEventCampaignCandidate = _availableEventCampaigns.FirstOrDefault();

            SetNewMainCampaign(mainEventCampaignCandidate);
        }
    }
}
