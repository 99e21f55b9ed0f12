/*
 * Spin button for the current gacha. It shows whether a spin is possible, the cost resource's
 * icon, the amount owned and the cost of one spin, and it starts the spin. While enabled it
 * listens for gacha rotation, lock, inventory, spin-button-data and UI state changes, and each of
 * them ends in UpdateCostResource. That method reloads the icon only when the cost resource itself
 * changes, then refreshes readiness and amounts. Icon loads go through one asset handle, which is
 * unloaded whenever the resource changes or the button is disabled.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.FSM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Branevia.Util;
using JetBrains.Annotations;
using Branevia.Pepe.Common.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha
{
    public class GachaSpinButtonViewModel : ViewModel
    {
        public PropertyBinding<bool> IsReadyToSpin = new PropertyBinding<bool>();
        public PropertyBinding<string> ResourceOwnedAmount = new PropertyBinding<string>();
        public PropertyBinding<string> ResourceCostAmount = new PropertyBinding<string>();
        public PropertyBinding<Sprite> ResourceIcon = new PropertyBinding<Sprite>();

        public PropertyBinding<bool> IsResourceAMaterial = new PropertyBinding<bool>();

        private GIBaseItem _currentResource;

        /// <summary>
        /// Handle of the icon load for _currentResource; it is null when nothing is loaded or
        /// pending.
        /// </summary>
        private IAssetHandle assetHandle;

        #region Unity

        #region Lifecycle

        [UsedImplicitly]
        private void OnEnable()
        {
            var gacha = Frictionless.ServiceFactory.Instance.Resolve<GachaFacade>();
            // Runs before subscribing, so the button is correct even if no event follows.
            UpdateCostResource();

            gacha.OnGachaRotated += OnGachaRotated;

            MessageRouter.AddListener<GachaLockedMessage>(OnGachaLockedMessageReceived);
            MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
            MessageRouter.AddListener<UpdateSpinButtonDataMessage>(OnUpdateSpinButtonDataMessage);
            UIManager.Instance.OnAfterViewStateChange += OnUiStateChange;
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            UIManager.Instance.OnAfterViewStateChange -= OnUiStateChange;
            var gacha = Frictionless.ServiceFactory.Instance.Resolve<GachaFacade>();
            gacha.OnGachaRotated -= OnGachaRotated;

            MessageRouter.RemoveListener<GachaLockedMessage>(OnGachaLockedMessageReceived);
            MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
            MessageRouter.RemoveListener<UpdateSpinButtonDataMessage>(OnUpdateSpinButtonDataMessage);
            UnloadAssetHandle();
            // Clearing the resource makes the next enable load the icon again, because the
            // reference check in UpdateCostResource will then see a change.
            _currentResource = null;
        }

        #endregion Lifecycle

        #endregion Unity

        private void OnGachaRotated()
        {
            UpdateCostResource();
        }

        private void UpdateCostResource()
        {
            var newResource = Frictionless.ServiceFactory.Instance.Resolve<GachaFacade>().CostResource;
            // This is a reference comparison, so the same resource object keeps its already loaded
            // icon.
            if (_currentResource != newResource)
            {
                // The old handle is released first, so a late callback for it no longer matches
                // and is dropped in OnResourceIconLoaded.
                UnloadAssetHandle();

                _currentResource = newResource;
                IsResourceAMaterial.Value = (_currentResource is GIMaterial);
                assetHandle = Frictionless.ServiceFactory.Instance.Resolve<AssetFacade>().LoadIcon(_currentResource, OnResourceIconLoaded);
            }

            UpdateCostResourceValues();
        }

        private void UpdateCostResourceValues()
        {
            UpdateReady();

            var gacha = Frictionless.ServiceFactory.Instance.Resolve<GachaFacade>();
            // Readiness is still refreshed when no gacha is selected; only the amounts keep their
            // previous text.
            if (string.IsNullOrEmpty(gacha.CurrentGachaTag))
                return;

            var cost = Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>().GetItem(_currentResource.Id);
            // An item missing from the inventory shows as 0 owned.
            ResourceOwnedAmount.Value = cost != null ? cost.Quantity.ToString() : "0";
            ResourceCostAmount.Value = $"{gacha.CostResourceAmountToSpin}";
        }

        private void UnloadAssetHandle()
        {
            if (assetHandle != null)
            {
                assetHandle.Unload();
                assetHandle = null;
            }
        }

        private void OnResourceIconLoaded(IAssetHandle handle)
        {
            // A callback for a handle that is no longer current is stale, so its asset is unloaded
            // instead of shown.
            if (assetHandle == null || assetHandle != handle)
            {
                handle.Unload();
                return;
            }

            // Texture assets are wrapped into a sprite through AssetFacade. Otherwise the asset is
            // used as a sprite, or null if it is neither.
            var sprite = handle.Asset is Texture2D ? Frictionless.ServiceFactory.Instance.Resolve<AssetFacade>().CreateSprite(handle) : handle.Asset as Sprite;
            ResourceIcon.Value = sprite;
        }

        private void UpdateReady()
        {
            var isReady = Frictionless.ServiceFactory.Instance.Resolve<GachaFacade>().CanSpin();
            IsReadyToSpin.Value = isReady;
            // The Android back button is blocked whenever a spin is not possible and freed again
            // once it is.
            Frictionless.ServiceFactory.Instance.Resolve<MobileFacade>().BlockAndroidBackButton = !isReady;
        }

        private void OnUiStateChange(string previousState, string currentState, int layer, object context)
        {
            UpdateCostResource();
        }

        private void OnInventoryItemsMessageReceived(InventoryItemsMessage obj)
        {
            UpdateCostResource();
        }

        private void OnGachaLockedMessageReceived(GachaLockedMessage obj)
        {
            UpdateCostResource();
        }

        private void OnUpdateSpinButtonDataMessage(UpdateSpinButtonDataMessage obj)
        {
            UpdateCostResource();
        }

        public void SpinGacha()
        {
            Frictionless.ServiceFactory.Instance.Resolve<GachaFacade>().OpenGacha();
        }
    }
}
