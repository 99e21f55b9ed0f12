/*
 * Home screen slot that opens the bank manager popup on click and shows a badge count from
 * NotificationBadgeManager. Bank feature availability is queried through InventoryFacade and
 * cached once true, and the badge is refreshed on entering the home screen and then polled every
 * two seconds from Update.
 */
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Bank
{
    public sealed class HomeScreenBankSlot : BaseHomeScreenSlot
    {
        private bool _hasBankFeature;

        /// <summary>
        /// Seconds since the last badge poll; it is reset to zero, not reduced by the interval, so
        /// with 0.3 second frames the poll fires at 2.1 seconds and the extra 0.1 is dropped.
        /// </summary>
        private float _badgeCheckDelay;
        private const float _maxBadgeCheckInterval = 2f;

        protected override void OnEnterHomeScreen()
        {
            base.OnEnterHomeScreen();
            if (CheckBankFeature())
            {
                UpdateNotificationBadge();
            }
        }

        public override bool IsUnlocked()
        {
            return CheckBankFeature();
        }

        private bool CheckBankFeature()
        {
            // Only a true result is cached; while the feature is unavailable each call queries the
            // facade again.
            if (!_hasBankFeature)
            {
                var inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
                _hasBankFeature = inventoryFacade.IsPlayerFeatureAvailable(PlayerFeatureType.Bank);
            }

            return _hasBankFeature;
        }

        protected override void DoClick()
        {
            base.DoClick();
            if (CheckBankFeature())
            {
                UIManager.Instance.ChangeState("BANK_MANAGER_POPUP");
            }
        }

        private void UpdateNotificationBadge()
        {
            int badgeValue = NotificationBadgeManager.Instance.GetNotificationValue<BankManagerNotificationBadgeNode>(null, false);
            SetSingleNotificationBadgeValue(badgeValue);
        }

        private void Update()
        {
            _badgeCheckDelay += Time.deltaTime;
            if (_badgeCheckDelay >= _maxBadgeCheckInterval)
            {
                _badgeCheckDelay = 0f;
                UpdateNotificationBadge();
            }
        }
    }
}
