/*
 * Shows a single floating hint over a slot for a fixed time. Each Show method sets localized text
 * and calls ShowMessage, which reparents this one view under the target, restarts the timer
 * coroutine and sets the showing flag. HideMessage stops the timer and switches the flags to
 * hiding. While the object is enabled, a tap on no item or SpamBlocker turning active also hides a
 * showing message.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM.Bindings.Util;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade.CityBuilder;
using Frictionless;
using System.Collections;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterTasks
{
    public class CharacterTaskNotificationMessageViewModel : ViewModel
    {
        [SerializeField]
        private string _findToonMessageLocalizationKey;

        [SerializeField]
        private string _requiredLevelMessageLocalizationKey;

        /// <summary>
        /// Read only once in Awake to build the cached wait, so changing it later does not change
        /// the duration.
        /// </summary>
        [SerializeField, Range(0, 10)]
        private float _messageDurationInSeconds = 0;


        public PropertyBinding<string> Message;
        public PropertyBinding<bool> IsMessageShowing;
        public PropertyBinding<bool> IsMessageHiding;


        private LocalizationService _locale = null;
        private HousesNotificationFacade _houseNotificationFacade = null;
        private Coroutine _showMessageCR = null;
        private WaitForSeconds _waitDuration;


        protected override void Awake()
        {
            base.Awake();
            // One WaitForSeconds is reused for every show, so no new one is allocated each time.
            _waitDuration = new WaitForSeconds(_messageDurationInSeconds);
            _locale = ServiceFactory.Instance.Resolve<LocalizationService>();
            _houseNotificationFacade = ServiceFactory.Instance.Resolve<HousesNotificationFacade>();
        }

        private void OnDestroy()
        {
            _locale = null;
            _houseNotificationFacade = null;
        }

        private void OnEnable()
        {
            // Unity stops coroutines when the object is disabled, so both flags are reset here
            // instead of staying in the showing state.
            IsMessageShowing.Value = false;
            IsMessageHiding.Value = false;
            MessageRouter.AddListener<EventTapping>(OnEventTapping);
            SpamBlocker.OnBlockingChanged += OnBlockingChanged;
        }

        private void OnBlockingChanged(bool active)
        {
            if (IsMessageShowing.Value && active) {
                HideMessage();
            }
        }

        private void OnDisable()
        {
            MessageRouter.RemoveListener<EventTapping>(OnEventTapping);
            SpamBlocker.OnBlockingChanged -= OnBlockingChanged;
        }

        private void OnEventTapping(EventTapping msg)
        {
            // Only a tap with no item id hides the message; taps on items leave it up.
            if (string.IsNullOrEmpty(msg.ItemId) && IsMessageShowing.Value) {
                HideMessage();
            }
        }

        public void ShowFindToonMessage(Transform target)
        {
            // Check if same message is already showing
            if (IsMessageShowing.Value && transform.parent == target) {
                return;
            }
            _houseNotificationFacade.WiggleHouseNotification();
            Message.Value = _locale.Localize(_findToonMessageLocalizationKey);
            ShowMessage(target);
        }

        public void ShowRequiredLevelMessage(Transform target, int currentLevel)
        {
            // Check if same message is already showing
            if (IsMessageShowing.Value && transform.parent == target) {
                return;
            }
            // The localized text is a format string that receives the level number; the slot
            // passes its required unlock level.
            Message.Value = string.Format(_locale.Localize(_requiredLevelMessageLocalizationKey), currentLevel);
            ShowMessage(target);
        }

        private void ShowMessage(Transform target)
        {
            // Reparenting moves the single message to the new target, which takes it away from any
            // earlier target; the parent checks in the Show methods rely on this.
            transform.SetParent(target);
            transform.localPosition = Vector3.zero;
            transform.localScale    = Vector3.one;
            // Stopping the old timer first makes a new show last the full duration, so an earlier
            // timer cannot hide it early.
            StopRoutine();
            _showMessageCR = StartCoroutine(ShowMessageCR());
        }

        private IEnumerator ShowMessageCR()
        {
            IsMessageHiding.Value = false;
            IsMessageShowing.Value = true;
            yield return _waitDuration;
            HideMessage();
        }

        /// <summary>
        /// Called when the timer ends, on an empty tap, and when blocking turns active.
        /// </summary>
        public void HideMessage()
        {
            StopRoutine();
            IsMessageHiding.Value = true;
            IsMessageShowing.Value = false;
        }

        private void StopRoutine()
        {
            if (_showMessageCR != null) {
                StopCoroutine(_showMessageCR);
            }
        }
    }
}
