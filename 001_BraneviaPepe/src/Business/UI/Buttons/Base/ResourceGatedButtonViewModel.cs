/*
 * Drives a button through a state machine that picks an affordable, unaffordable or waiting state
 * by comparing the player's quantity of one resource against a cost. SetData takes a
 * ResourceGatedButtonData, sets the flags for which resource type it is and the displayed cost,
 * then hands the data to the base. While the view is shown, inventory messages for that resource
 * re-run the comparison, and waiting-state messages move the button into or out of the waiting
 * state. InitializeStates builds the three states by wrapping the visible state in decorators that
 * drive the interactivity and colour bindings, and the unaffordable state also opens a popup on
 * click.
 */
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Common.FSM;
using Branevia.Pepe.Common.FSM.Decorators;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Events;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using Button = UnityEngine.UI.Button;
using Branevia.Pepe.Business.UI.Buttons.Decorators;
using Branevia.Pepe.Business.UI.Shop;
using Branevia.Pepe.Common.FSM.Decorators.Base;

namespace Branevia.Pepe.Business.UI.Buttons.Base
{
    public abstract class ResourceGatedButtonViewModel : FSMButtonViewModel
    {
        /// <summary>
        /// Payload for SetData: the resource that gates the button, how many units it needs, and
        /// the UI state to open when the player holds fewer.
        /// </summary>
        public class ResourceGatedButtonData
        {
            public string ResourceId;
            public int ResourceCost;
            public string NotEnoughResourcePopupUIState;
        }
        public PropertyBinding<int> ResourceButtonActivationCost;
        public PropertyBinding<Color> ResourceButtonColor;
        public PropertyBinding<bool> ResourceButtonInteractive;
        public PropertyBinding<bool> IsCampaignEnergy;
        public PropertyBinding<bool> IsEnergy;
        public PropertyBinding<bool> IsGem;
        public PropertyBinding<bool> IsGold;
        /// <summary>
        /// Starts as an empty instance so reads before SetData find an object; SetData then
        /// replaces it with the cast result.
        /// </summary>
        protected ResourceGatedButtonData _currentResourceGatedButtonData = new ResourceGatedButtonData();
        
        /// <summary>
        /// Built in InitializeStates; HandleWaitingStateStarted compares incoming states against
        /// the first two by reference.
        /// </summary>
        protected IState _notEnoughResourceState;
        protected IState _enoughResouceState;
        protected IState _waitingState;
        
        /// <summary>
        /// Handed to the colour decorator on the unaffordable state, the disabled colour in the
        /// same argument slot where the lock decorator gets true.
        /// </summary>
        [UsedImplicitly, SerializeField] protected Color _refreshEnabledTextColor = Color.white;
        [UsedImplicitly, SerializeField] protected Color _refreshDisabledTextColor = Color.red;
        
        /// <summary>
        /// A payload of another type returns before base.SetData, leaving the bindings as they
        /// were. Example: a gold id with cost 5 sets IsGold true, the other three flags false, and
        /// the activation cost 5.
        /// </summary>
        public override void SetData(object data)
        {
            _currentResourceGatedButtonData = data as ResourceGatedButtonData;

            if (_currentResourceGatedButtonData == null)
                return;

            var inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            IsCampaignEnergy.Value = _currentResourceGatedButtonData.ResourceId == inventoryFacade.Token.CampaignEnergyId;
            IsEnergy.Value = _currentResourceGatedButtonData.ResourceId == inventoryFacade.Token.BattleEnergyId;
            IsGem.Value = _currentResourceGatedButtonData.ResourceId == inventoryFacade.Currency.GemId;
            IsGold.Value = _currentResourceGatedButtonData.ResourceId == inventoryFacade.Currency.GoldId;

            ResourceButtonActivationCost.Value = _currentResourceGatedButtonData.ResourceCost;
            
            // Runs last, so whatever the base does with the data sees the field and bindings
            // already set.
            base.SetData(data);
        }

        public override void OnShow()
        {
            base.OnShow();

            // Added here and removed in OnHide, so inventory and waiting messages change the state
            // only while the view is shown.
            MessageRouter.AddListener<InventoryItemsMessage>(InventoryMessage);
            MessageRouter.AddListener<WaitingStateStarted>(HandleWaitingStateStarted);
            MessageRouter.AddListener<WaitingStateFinished>(HandleWaitingStateFinished);
        }

        public override void OnHide()
        {
            MessageRouter.RemoveListener<InventoryItemsMessage>(InventoryMessage);
            MessageRouter.RemoveListener<WaitingStateStarted>(HandleWaitingStateStarted);
            MessageRouter.RemoveListener<WaitingStateFinished>(HandleWaitingStateFinished);
            base.OnHide();
        }

        /// <summary>
        /// The chain is: the visible state inside an interactivity binding (reused as the
        /// affordable state), inside a colour binding, inside a click action (the unaffordable
        /// state). The waiting state is a separate interactivity binding around the visible state,
        /// with the two values swapped.
        /// </summary>
        protected override void InitializeStates()
        {
            // Runs first so that _visibleState exists before it is wrapped.
            base.InitializeStates();
            BindingStateDecorator<bool> lockStateDecorator = 
                new BindingStateDecorator<bool>(ResourceButtonInteractive, true, false, _visibleState);

            var decoratedState =
                new BindingStateDecorator<Color>(ResourceButtonColor,
                    _refreshDisabledTextColor, _refreshEnabledTextColor, lockStateDecorator);

            // ActionButtonStateDecorator passes the click inward first and then calls
            // SendShopEnergyMessage.
            _notEnoughResourceState = new ActionButtonStateDecorator(SendShopEnergyMessage, decoratedState);
            
            _waitingState = new BindingStateDecorator<bool>(ResourceButtonInteractive, false, true, _visibleState);
            
            // The same object as the inner lock layer, so the two resource states differ only by
            // the colour and click-action layers.
            _enoughResouceState = lockStateDecorator;
        }

        private void SendShopEnergyMessage()
        {
            // EnergyType is always CampaignEnergy, whatever ResourceId holds.
            var shopEnergyData = new ShopEnergyData()
            {
                CostItemId = _currentResourceGatedButtonData.ResourceId,
                CostQuantity = _currentResourceGatedButtonData.ResourceCost,
                EnergyType = EEnergyPopupType.CampaignEnergy
            };

            // Opens the popup state named in the data, passing false and the shop data.
            Branevia.UI.Base.UIManager.Instance.ChangeState(_currentResourceGatedButtonData.NotEnoughResourcePopupUIState, false, shopEnergyData);
        }

        private void InventoryMessage(InventoryItemsMessage obj)
        {
            // Messages that do not list this button's resource are ignored.
            if (obj.Items.Any(i => i.ItemId == _currentResourceGatedButtonData.ResourceId))
            {
                UpdateState();
            }
        }

        private void HandleWaitingStateStarted(WaitingStateStarted obj)
        {
            // Only a waiting state that starts from one of this button's own resource states
            // switches it to waiting.
            if (obj.State == _enoughResouceState || obj.State == _notEnoughResourceState)
            {
                ChangeStateTo(_waitingState);
            }
        }

        private void HandleWaitingStateFinished(WaitingStateFinished obj)
        {
            // Not filtered: any finished message re-runs the resource comparison.
            UpdateState();
        }

        protected override void UpdateState()
        {
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            // A strict less-than, so holding exactly the cost counts as enough: with cost 10, a
            // quantity of 10 is enough and 9 is not.
            var state = inventory.GetItemQuantity(_currentResourceGatedButtonData.ResourceId) < _currentResourceGatedButtonData.ResourceCost ? _notEnoughResourceState : _enoughResouceState;
            ChangeStateTo(state);
        }
    }
}
