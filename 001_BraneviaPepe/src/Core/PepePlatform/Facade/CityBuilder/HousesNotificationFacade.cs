using System;

using Branevia.Util;

using Branevia.UI.Base;

using Branevia.Messaging;

using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;

namespace Branevia.Pepe.Core.PepePlatform.Facade.CityBuilder
{
    public class HousesNotificationFacade : IDisposable
    {
        bool _userDesiredNotificationState;

        // I send a message with user input information in immediate phase. Our UI Router is
        // only aware of ui states at that same phase and sets a variable that we can use
        // in the next phase. So I request a next-frame evaluation that benefits from variable set in said
        // immediate phase but tries to determine what to do in the next frame
        bool _isAtCityBuilderOnly;

        public bool IsShowingNotification { get; private set; }

        public event Action<bool> OnNotificationStateChanged;
        public event Action OnWiggleHouseNotification;

        public HousesNotificationFacade()
        {
            _userDesiredNotificationState = false;
            IsShowingNotification = _userDesiredNotificationState;
            _isAtCityBuilderOnly = UIManagerUtils.IsAtCityBuilderUIStateOnly();
            
            MessageRouter.AddListener<EventTapping>(OnEventTapping);
            UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChange;
        }
        
        public void Dispose()
        {
            MessageRouter.RemoveListener<EventTapping>(OnEventTapping);
            UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;
            // Only the state-change listeners are dropped here. Wiggle subscribers remain
            // attached.
            OnNotificationStateChanged = null;
        }

        public void WiggleHouseNotification()
        {
            if (UIManagerUtils.IsAtCityBuilderUIStateOnly())
            {
                if (IsShowingNotification)
                {
                    // Already showing notification, just wiggle it.
                    NotifyNotificationWiggleRequested();
                }
                else
                {
                    _userDesiredNotificationState = true;
                    NotifyNotificationStateChanged(_userDesiredNotificationState);
                    NotifyNotificationWiggleRequested();
                }
            }
            else if (UIManagerUtils.IsAtUIState("CHARACTER_MISSIONS"))
            {
                // Special case, when at Missions UI lets take user to City UI
                UIManager.Instance.ChangeState("CITY_BUILDER");
                if (IsShowingNotification)
                {
                    // Already showing notification, just wiggle it.
                    NotifyNotificationWiggleRequested();
                }
                else
                {
                    _userDesiredNotificationState = true;
                    NotifyNotificationStateChanged(_userDesiredNotificationState);
                    NotifyNotificationWiggleRequested();
                }
            }
        }

        void OnEventTapping(EventTapping msg)
        {
            // Only a tap on empty ground in the city builder counts: no item hit and no pointer
            // over a UI element.
            if (string.IsNullOrEmpty(msg.ItemId) && UIManagerUtils.IsAtCityBuilderUIStateOnly() &&
                !EventSystemUtils.IsPointerOverUIObject(msg.ScreenCoord, false))
            {
                // The check is deferred one frame so that the UI state set during the tap's own
                // phase is already in place when it is read.
                EventProxy.InvokeNextFrame(TryUpdatingStateAfterEventTappingRoutine);
            }
        }

        void TryUpdatingStateAfterEventTappingRoutine()
        {
            // A tap hides the notification only if it was shown at the user's request.
            if (_userDesiredNotificationState && UIManagerUtils.IsAtCityBuilderUIStateOnly())
            {
                _userDesiredNotificationState = false;
                NotifyNotificationStateChanged(_userDesiredNotificationState);
            }
        }

        void OnAfterViewStateChange(string previous, string next, int layer, object context)
        {
            _isAtCityBuilderOnly = UIManagerUtils.IsAtCityBuilderUIStateOnly();
            if (_isAtCityBuilderOnly)
            {
                // When we are transitioning to city and our calculated state is false lets then ignore these user interactions
                // since we want to simply show the red marker again 
                if (previous.Equals("HOME_CITY_TRANSITION"))
                {
                    _userDesiredNotificationState = false;
                }

                // Returning to the city builder always lifts the forced disable and republishes
                // the current state.
                ForceDisableNotifications = false;
                NotifyNotificationStateChanged(_userDesiredNotificationState);
            }
            else if (_userDesiredNotificationState && previous.Equals("CITY_BUILDER"))
            {
                _userDesiredNotificationState = false;

                // When user desired state is true and we are leaving the CITY_BUILDER lets try and tell the world we want notification off
                ForceDisableNotifications = true;
                NotifyNotificationStateChanged(false);
            }
        }

        private void NotifyNotificationStateChanged(bool state)
        {
            IsShowingNotification = state;
            if (OnNotificationStateChanged != null)
            {
                OnNotificationStateChanged(state);
            }
        }

        private void NotifyNotificationWiggleRequested()
        {
            if (OnWiggleHouseNotification != null)
            {
                OnWiggleHouseNotification();
            }
        }

        public bool ForceDisableNotifications { get; private set; }
    }
}
