/*
 * Shows the products of the current store. OnShow subscribes to StoreContextUpdate and loads
 * ShopFacade.CurrentStore, each update message runs the same InitalizeStore path again, and OnHide
 * unsubscribes. Products are bound in reversed order, and an empty store redirects to the SHOP
 * state. Every non-null store also triggers entry tracking and, for the gem store, an interstitial
 * trigger.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Store
{
    public class StoreViewModel : ViewModel
    {
        public PropertyBinding<List<StoreProduct>> ProductsBinding;

        public override void OnShow()
        {
            MessageRouter.AddListener<StoreContextUpdate>(OnStoreContextUpdate);

            var playerItemStore = ServiceFactory.Instance.Resolve<ShopFacade>().CurrentStore;
            InitalizeStore(playerItemStore);
        }

        public override void OnHide()
        {
            MessageRouter.RemoveListener<StoreContextUpdate>(OnStoreContextUpdate);
        }

        private void OnStoreContextUpdate(StoreContextUpdate obj)
        {
            InitalizeStore(obj.CurrentStore);
        }

        private void InitalizeStore(PlayerItemStore store)
        {
            // A null store is logged and skipped, so neither tracking nor the interstitial runs.
            if (store == null)
            {
                Debug.LogError("Unexpected null PlayerItemStore");
                return;
            }

            // Tracking and the gem trigger below still run when UpdateStoreInfo returns early for
            // an inactive object or redirects to SHOP.
            UpdateStoreInfo(store);
            TrackEnterStoreEvent(store.StoreIdentifier);
            if (store.StoreIdentifier == EStoreIdentifier.Gems)
                LeanplumInterstitial.Trigger(LeanplumInterstitial.LeanplumInterstitialTrigger.OpenGemStore, null);
        }

        private void UpdateStoreInfo(PlayerItemStore store)
        {
            // Stops every coroutine on this behaviour, even when the inactive check below then
            // returns.
            StopAllCoroutines();

            if (!gameObject.activeSelf)
            {
                return;
            }

            var currentStoreProducts = ServiceFactory.Instance.Resolve<StoreFacade>().GetActiveStoreProducts(store);

            if (currentStoreProducts.Count <= 0)
            {
                //If there is no products on this store, redirect to the shop
                UIManager.Instance.ChangeState("SHOP");
                return;
            }

            // The list is reversed in place before binding, so products [A, B, C] are bound as [C,
            // B, A].
            currentStoreProducts.Reverse();
            ProductsBinding.Value = currentStoreProducts;
        }

        private void TrackEnterStoreEvent(EStoreIdentifier storeIdentifier)
        {
            var action = AnalyticsManager.Instance.ToStoreAction(storeIdentifier);

            // A null or empty action skips tracking.
            if (!string.IsNullOrEmpty(action))
            {
                ServiceFactory.Instance.Resolve<ShopFacade>().TrackShopEvent(action);
            }
        }
    }
}
