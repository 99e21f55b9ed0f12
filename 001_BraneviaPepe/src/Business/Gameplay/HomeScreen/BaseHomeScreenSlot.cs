using System;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Transition;
using Branevia.Pepe.Business.UI.NotificationBadges;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen
{
    /// <summary>
    /// A slot of the home screen that the player taps: it is shown while the home screen has the
    /// input and the slot is unlocked, raises OnClick and DoClick on a tap, and shows one badge
    /// when it has something for the player.
    /// </summary>
    public abstract class BaseHomeScreenSlot : BaseHomeScreenItem, IHomeScreenInteractable
    {
        /// <summary>
        /// Set by ForceLockState: the slot stays locked whatever IsUnlocked answers.
        /// </summary>
        protected bool _isForceLocked;

        private bool _started;
        private bool _isFocused;
        private int _badgeValue;
        private NotificationBadgeBehaviour _badge;

        public event Action OnClick;

        public abstract bool IsUnlocked();

        public bool IsFocused
        {
            get { return _isFocused; }
        }

        protected virtual void Start()
        {
            _started = true;
            Initialize();
            MessageRouter.AddListener<SetInputMessage>(OnInputChanged);
            Show();
        }

        protected virtual void OnEnable()
        {
            if (_started)
            {
                Show();
            }
        }

        protected virtual void OnDestroy()
        {
            MessageRouter.RemoveListener<SetInputMessage>(OnInputChanged);
        }

        protected override void OnEnterHomeScreen()
        {
            ShowBadge();
        }

        protected override void OnBeforeLeaveHomeScreen()
        {
            _isFocused = false;
        }

        /// <summary>
        /// What a tap on the slot does; OnClick has been raised before.
        /// </summary>
        protected virtual void DoClick()
        {
        }

        public void NotifyFocus()
        {
            _isFocused = true;
        }

        public void NotifyLostFocus()
        {
            _isFocused = false;
        }

        public void NotifyClick()
        {
            _isFocused = false;
            if (OnClick != null)
            {
                OnClick();
            }

            DoClick();
        }

        /// <summary>
        /// Locks the slot whatever its own state, or gives it back its own state.
        /// </summary>
        public void ForceLockState(bool locked)
        {
            _isForceLocked = locked;
            OnHide();
            Show();
        }

        /// <summary>
        /// The slot's model has been loaded and placed; its badge, if it has one, shows the slot's.
        /// </summary>
        public virtual void OnModelInstantiated(GameObject newObject)
        {
            var badge = newObject.GetComponentInChildren<NotificationBadgeBehaviour>(true);
            if (badge != null)
            {
                _badge = badge;
                ShowBadge();
            }
        }

        /// <summary>
        /// Pans the home screen camera to this slot.
        /// </summary>
        public void CentralizeCameraOnObject()
        {
            MessageRouter.RaiseMessage(new CentralizeCameraMessage { WorldPos = transform.position });
        }

        /// <summary>
        /// One "!" badge while the value is not 0, none when it is.
        /// </summary>
        protected void SetSingleNotificationBadgeValue(int value)
        {
            _badgeValue = value;
            ShowBadge();
        }

        private void ShowBadge()
        {
            if (_badge == null)
            {
                _badge = GetComponentInChildren<NotificationBadgeBehaviour>(true);
            }

            if (_badge != null)
            {
                _badge.SetBadge(_badgeValue != 0 && !_isForceLocked ? NotificationBadgeBehaviour.Notify : NotificationBadgeBehaviour.Empty);
            }
        }

        private void Show()
        {
            SetUnlocked(!_isForceLocked && IsUnlocked());
            OnShow();
        }

        private void OnInputChanged(SetInputMessage message)
        {
            if (message.Input == InputSystem.HomeInput)
            {
                Show();
            }
            else if (message.Input == InputSystem.CityInput)
            {
                OnHide();
            }
        }
    }
}
