using System.Collections.Generic;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Frictionless;
using UnityEngine;
using Branevia.Pepe.Business.UI.EventLeaderboard.Messages;
using Branevia.Messaging;
using Branevia.Util;
using Branevia.Pepe.Common.Util;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
	//--------------------------------------------------------------------------

	public class EventLeaderboardTabItemViewModel : ViewModel
	{
		/// <summary>
		/// One navigation tab: title, selected state, badge, and a live ribbon with a countdown.
		/// </summary>
		public ViewModel.PropertyBinding<string> TabTitle;
		public ViewModel.PropertyBinding<bool> TabActive;
		public ViewModel.PropertyBinding<IEnumerable<string>> TabNotification;

		public ViewModel.PropertyBinding<bool> RibbonActive;
		public ViewModel.PropertyBinding<string> RibbonTimer;

        private EventLeaderboardInfo               _eventLeaderboardInfo;
        private LocalizationService                _localizationService;
        private AutomaticClockHelper               _clock;
        /// <summary>
        /// Ensures the default-selection message goes out only once per show; it is reset in
        /// OnHide.
        /// </summary>
        private bool                               _forcedDefaultSelection;

        public override void SetData(object data)
        {
            base.SetData(data);

            var inf = data as EventLeaderboardInfo;
            if (inf == null)
                return;

            _eventLeaderboardInfo = inf;
            
            // Runs before OnShow, so the selected state is known when OnShow checks it.
            UpdateIsActive();
        }

        //--------------------------------------------------------------------------

        public override void OnShow()
        {
            base.OnShow();

            if (_eventLeaderboardInfo == null)
                return;

            if (_localizationService == null)
                _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            //localize event title
            var locKey = _eventLeaderboardInfo.Config != null ? _eventLeaderboardInfo.Config.NameLocKey : _eventLeaderboardInfo.InstanceId;
            // Falls back to the instance id as the key when the event has no config.
            TabTitle.Value = _localizationService.Localize(locKey);

            //ResetBadge
            TabNotification.Value = null; 

            //hide ribbon
            RibbonActive.Value = false;

            //hook on to any state change
            UIManager.Instance.OnAfterViewStateChange += HandleAfterViewStateChange;
            
            // Competitive tabs get no ribbon, badge or default-selection message.
            if (_eventLeaderboardInfo.IsCompetitive)
                return;
            
            //set if it has a ribbon and notification badge
            SetupRibbonAndNotificationBadge();

            //since you cannot pass a new parameter while changing 
            //states on this UIManager, we are using the mechanism
            //of badges to identify wich was the selected 
            //tab to be initialized as the default selected
            //(mimmicking a request of that sort).

            if (TabActive.Value && !_forcedDefaultSelection)
            {
                // Set before raising, because this tab also hears its own message.
                _forcedDefaultSelection = true;

                var msg = new EventLeaderboardTabMessage()
                {
                    Info = _eventLeaderboardInfo
                };
                
                MessageRouter.RaiseMessage<EventLeaderboardTabMessage>(msg);
            }
            
        }

        //--------------------------------------------------------------------------

        public override void OnHide()
        {
            // Allows the default-selection message to be sent again on the next show.
            _forcedDefaultSelection = false;
            
            //unhook state change
            UIManager.Instance.OnAfterViewStateChange -= HandleAfterViewStateChange;

            if (_clock != null)
            {
                _clock.Dispose();
                _clock = null;
            }
            
            base.OnHide();
        }

        /// <summary>
        /// The listener follows the component's enabled state, not show and hide, so tabs that are
        /// hidden but enabled still sync.
        /// </summary>
        public void OnEnable()
		{
            //extra listener for tab selection synchronization
			MessageRouter.AddListener<EventLeaderboardTabMessage>(OnEventLeaderboardTabMessage); 
        }

        public void OnDisable()
        {
            MessageRouter.RemoveListener<EventLeaderboardTabMessage>(OnEventLeaderboardTabMessage); 
        }

        //--------------------------------------------------------------------------
        
        private void LateUpdate()
		{
			// Checked every frame so a claim made elsewhere clears this tab's badge.
			if (_eventLeaderboardInfo == null)
				return;
			
			//dismiss badges after prize being already claimed from leaderboard panel tab view perspective
			if (_eventLeaderboardInfo.Claimed && _eventLeaderboardInfo.BadgeActive)
				DismissBadge();
		}

        //--------------------------------------------------------------------------

        private void HandleAfterViewStateChange(string old, string current, int layer, object context)
        {
            UpdateIsActive();
        }

        //--------------------------------------------------------------------------

        private void UpdateIsActive()
        {
            if (_eventLeaderboardInfo == null)
                return;

            //find if there is any info on the current context
            string currentId = null;
            // Takes the first EventLeaderboardInfo found in the current state context; other
            // entries are ignored.
            foreach (KeyValuePair<string, object> item in UIManager.Instance.CurrentStateContextMap)
            {
                var urlCustomInfo = item.Value as EventLeaderboardInfo;
                if(urlCustomInfo == null) continue;
                currentId = urlCustomInfo.InstanceId;
                break;
            }

            // With no event in the context, the competitive tab is the active one; otherwise only
            // the tab whose instance id matches.
            TabActive.Value = (string.IsNullOrEmpty(currentId) && _eventLeaderboardInfo.IsCompetitive) || (!string.IsNullOrEmpty(currentId) && _eventLeaderboardInfo.InstanceId == currentId);
        }

        //--------------------------------------------------------------------------

        private void SetupRibbonAndNotificationBadge()
        {
            //check current state and update it
            var remainingTime = _eventLeaderboardInfo.GetRemainingTimeAndRefreshState();

            //by default it's no visible
            RibbonActive.Value = false;
            
            // A finished event gets no clock, no ribbon and no badge.
            if (remainingTime <= 0)
            {
                //badge will never be visible
                DismissBadge();
                return;
            }

            //refresh clock
            if (_clock != null)
            {
                _clock.Dispose();
                _clock = null;
            }

            // Null label: the ribbon shows only the bare countdown.
            _clock = new AutomaticClockHelper(RibbonTimer, OnTimerEnded, null); 
            _clock.SetRemainingTime(remainingTime);
            _clock.Start();

            if (_eventLeaderboardInfo.State == EEventLeaderboardState.Started)
            {
                ///////// event is live

                RibbonActive.Value = true;

                //number of badges cannot be known since scores rules can be added with more than 1 qtd
                //at the moment  "1" is set to be the default state.
                var badgeCount = _eventLeaderboardInfo.BadgeActive ? 1 : 0; 
                // The badge shows 1 or 0 because the real count cannot be known.
                TabNotification.Value = InGameNotificationUtils.FormatSingle(badgeCount);
            }
            else if (_eventLeaderboardInfo.State == EEventLeaderboardState.Claim && _eventLeaderboardInfo.Claimed == false)
            {
                ///////// event was finished and user is able to claim

                TabNotification.Value = InGameNotificationUtils.FormatClaimable(1); 
                // Keeps the badge active until a claim is seen in LateUpdate.
                _eventLeaderboardInfo.BadgeActive = true;
            }
            else if (_eventLeaderboardInfo.State == EEventLeaderboardState.DidNotParticipate || 
                     _eventLeaderboardInfo.State == EEventLeaderboardState.Claimed)
            {
                ///////// has finished event and claimed already
                DismissBadge(); 
            }
        }

        //--------------------------------------------------------------------------

        private void OnTimerEnded()
        {
            //finish event
            if (_clock == null)
                return;

            //reload state
            SetupRibbonAndNotificationBadge();
        }

        //--------------------------------------------------------------------------

        public void OnClick()
        {
            //move to leaderboard panel
            UIManager.Instance.ChangeState("LEADERBOARDS", true, _eventLeaderboardInfo);

            //raise notification to sync other instances (high light selected tab)
            var msg = new EventLeaderboardTabMessage()
            {
                Info = _eventLeaderboardInfo
            };
            
            MessageRouter.RaiseMessage<EventLeaderboardTabMessage>(msg);
        }

        //--------------------------------------------------------------------------

        private void OnEventLeaderboardTabMessage(EventLeaderboardTabMessage message)
        {
            // Every tab, the sender included, recomputes its selection from the message.
            TabActive.Value = message.Info.InstanceId == _eventLeaderboardInfo.InstanceId;

            //clean up badges when selected (react to navbar clicks)
            if (TabActive.Value && _eventLeaderboardInfo.State == EEventLeaderboardState.Started)
                DismissBadge();
        }

        //--------------------------------------------------------------------------

        private void DismissBadge()
        {
            // The flag clears at once, but the visible badge goes away 1.3 seconds later.
            _eventLeaderboardInfo.BadgeActive = false;

            //remove notification on tab
            if (TabNotification.Value != null)
            {
                EventProxy.InvokeLater(1.3f, () =>
                {
                    TabNotification.Value = null;
                }, false);
            }
        }
    }
}
