/*
 * Computes the badge value of one store product. The constructor sets Active from the saved id
 * set, finds the live-ops event tied to the product tag and computes a first value. Later updates
 * recompute it only when an item list is passed. Facades come from the service factory on first
 * use and are cached in the fields. Transaction products take their value from their badged flag,
 * while conversion products also need affordable payment items and remaining purchases.
 */
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Manager.NotificationBadge.Base;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Manager.NotificationBadge
{
    public class ProductNotificationBadgeNode : NotificationBadgeNode
    {
        private StoreFacade _cachedStoreFacade;
        private GlobalTimeFacade _cachedGlobalTimeFacade;
        private LiveOpsEventFacade _cachedLiveOpsEventFacade;

        private readonly PlayerItemLiveOpsEvent _playerItemLiveopsEvent;

        private readonly GIBaseProduct _giBaseProduct;

        public ProductNotificationBadgeNode(StoreProduct storeProduct, HashSet<string> savedBadgeState)
            : base(storeProduct != null ? storeProduct.BaseProduct.Id : string.Empty, savedBadgeState != null, 0)
        {
            _giBaseProduct = storeProduct.BaseProduct;
            // With no saved set the badge starts active; otherwise it is active only when its id
            // is absent from the set.
            Active = savedBadgeState == null || !savedBadgeState.Contains(storeProduct.BaseProduct.Id);
            _playerItemLiveopsEvent = _liveOpsEventFacade.GetPlayerEventForProductTag(storeProduct.Tag);

            UpdateNotificationValue();
        }

        /// <summary>
        /// Each property resolves its facade once, so the constructor can use them without separate
        /// setup.
        /// </summary>
        private StoreFacade _storeFacade => _cachedStoreFacade ?? (_cachedStoreFacade = ServiceFactory.Instance.Resolve<StoreFacade>());
        private GlobalTimeFacade _globalTimeFacade => _cachedGlobalTimeFacade ?? (_cachedGlobalTimeFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>());
        private LiveOpsEventFacade _liveOpsEventFacade => _cachedLiveOpsEventFacade ?? (_cachedLiveOpsEventFacade = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>());

        protected override void UpdateNode(List<PlayerItem> newItems, List<string> removedItemIds)
        {
            // When both lists are null nothing has changed, so the recompute is skipped.
            if (newItems != null || removedItemIds != null)
                UpdateNotificationValue();
        }

        private void UpdateNotificationValue()
        {
            var prod = _storeFacade.GetStoreProduct(_giBaseProduct);

            // on timeout, always reactivate badge
            var currentTime = _globalTimeFacade.ServerTime();
            // This check uses the previous ExpireTime, before the event refreshes it below, and an
            // ExpireTime of 0 never triggers it; for example, ExpireTime 100 and server time 150
            // reactivate an inactive badge.
            if (currentTime > ExpireTime && ExpireTime > 0 && !Active)
                Active = true;

            if (_playerItemLiveopsEvent != null)
                ExpireTime = _playerItemLiveopsEvent.GetDateToChangeState();

            var giConversionProduct = prod.BaseProduct as GIConversionProduct;

            // if not conversion product, check if the product is badged
            if (giConversionProduct == null)
            {
                // Products that are neither conversion nor transaction products end with value 0.
                _notificationValue = 0;

                var giTransactionProduct = prod.BaseProduct as GITransactionProduct;
                if (giTransactionProduct != null)
                {
                    _notificationValue = giTransactionProduct.IsBadged ? 1 : 0;
                }

                return;
            }

            // The pooled list is returned when the using block ends.
            using (var paymentItems = PooledList<GIQuantifiedGameItemReference>.Get())
            {
                _storeFacade.GetPaymentItemsNonAlloc(giConversionProduct, paymentItems);
                var canPurchase = _storeFacade.CanPurchase(paymentItems);

                // Remaining purchases are queried only when the items are affordable, and any
                // nonzero count keeps the event open.
                var eventIsOpen = canPurchase && _liveOpsEventFacade.GetRemainingPurchases(prod) != 0;
                _notificationValue = eventIsOpen && giConversionProduct.IsBadged ? 1 : 0;
            }
        }
    }
}
