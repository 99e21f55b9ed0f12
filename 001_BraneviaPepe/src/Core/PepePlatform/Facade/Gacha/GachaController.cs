/*
 * Tracks which gacha is selected, what a spin costs, and the outcome of the last spin. SelectGacha
 * resolves a tag to a reference through the configuration provider and takes the model at the
 * reference's CurrentPosition. It then looks up the open recipe for that gacha id, cached per id,
 * and takes the cost from the recipe's first ingredient. OpenGacha asks the gacha service to spin,
 * consumes a ticket locally and sets WaitingGachaDrop. The service's drop callback clears that
 * flag, fills in item details on success or gives the ticket back on failure, and re-raises the
 * message. Dispose detaches the two listeners the constructor attaches.
 */
namespace Branevia.Pepe.Core.PepePlatform.Facade.Gacha
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Branevia.DataStructures;
    using Branevia.Pepe.Battle.Common;
    using Business.Gameplay.Inventory;
    using Business.Gameplay.Inventory.Enumerations;
    using Business.UI.UIMessages;
    using Events;
    using Messaging;
    using Services.GameItem;
    using Services.GameItem.Model;
    using Services.GameItem.Model.PrioritizedModelReference;
    using Services.GameItem.Model.Recipes;
    using UnityEngine;
    using Util;
    using Random = UnityEngine.Random;

    public class GachaController : IGachaController, IDisposable
    {
        public event Action<string> OnGachaChanged;
        
        public int CostResourceAmountToSpin { get; private set; }
        public string CurrentGachaTag { get; private set; }
        public GIGacha CurrentGacha { get; private set; }
        public GIBaseItem CostResource { get; private set; }
        public GachaDropMessage LastGachaDrop { get; private set; }
        public GIRecipeOpenGacha SpinGachaRecipe { get; private set; }
        public bool WaitingGachaDrop { get; private set; }
        /// <summary>
        /// Computed from the provider on each read; it is not stored.
        /// </summary>
        public GIGacha NextGacha => _gachaConfigurationProvider.GetNextGachaByTag(CurrentGachaTag);

        private readonly IGachaConfigurationProvider _gachaConfigurationProvider;
        private readonly GameItemFacade _gameItemFacade;
        private readonly InventoryFacade _playerInventoryFacade;

        private readonly Services.Gacha.IGacha _gachaService;
        private readonly Dictionary<string, GIRecipeOpenGacha> _gachaRecipeMap;
        /// <summary>
        /// The provider's reference for the current tag, whose CurrentPosition picks the current
        /// model. SelectGacha returns this same object, so GachaFacade can hand it to the rotation
        /// system.
        /// </summary>
        private PrioritizedModelReference _currentGachaInfo;

        /// <summary>
        /// While true, CanSpin returns false. It changes only through SetLockState.
        /// </summary>
        private bool _locked;

        public GachaController(IGachaConfigurationProvider gachaConfigurationProvider,
            GameItemFacade gameItemFacade, InventoryFacade playerInventoryFacade)
        {
            _gachaRecipeMap = new Dictionary<string, GIRecipeOpenGacha>();
            _gachaConfigurationProvider = gachaConfigurationProvider;
            _gameItemFacade = gameItemFacade;
            _playerInventoryFacade = playerInventoryFacade;

            // Resolved from the global service factory, unlike the injected constructor arguments.
            _gachaService = Frictionless.ServiceFactory.Instance.Resolve<ClientServices>().Get<Services.Gacha.IGacha>();
            MessageRouter.AddListener<InventoryItemsMessage>(InventoryMessage);
            _gachaService.GachaDropListeners += OnDropMessageListener;
        }
        
        public void Dispose()
        {
            _gachaService.GachaDropListeners -= OnDropMessageListener;
            MessageRouter.RemoveListener<InventoryItemsMessage>(InventoryMessage);
        }

        private void InventoryMessage(InventoryItemsMessage obj)
        {
            // Returns unless at least one item has type Gacha. An empty Items list also returns,
            // because All is true for an empty sequence.
            if (obj.Items.All(i => i.Type != EPlayerItemType.Gacha))
                return;

            // Falls back to the default tag only when the current tag no longer resolves to a
            // gacha.
            if (_gachaConfigurationProvider.GetGachaByTag(CurrentGachaTag) == null)
                SelectGacha(_gachaConfigurationProvider.GetDefaultTag());
        }

        private void UpdateGachaInfo(string gachaTag)
        {
            CurrentGachaTag = gachaTag;

            PrioritizedModelReference gachaReference = _gachaConfigurationProvider.GetGachaReferenceByTag(gachaTag);
            if (gachaReference != null)
            {
                _currentGachaInfo = gachaReference;
                // The `as` cast yields null when the model is not a GIGacha. SelectGacha then
                // stops before the recipe lookup.
                CurrentGacha = _currentGachaInfo.ModelReferences[_currentGachaInfo.CurrentPosition].Model as GIGacha;
            }
            else
            {
                _currentGachaInfo = null;
                CurrentGacha = null;
            }

            // Fires with the requested tag even when nothing was found for it.
            OnGachaChanged?.Invoke(gachaTag);
        }

        public GIRecipeOpenGacha GetRecipeForGachaId(string gachaId)
        {
            // Misses are cached as null too, so a gacha id with no recipe is scanned only once.
            // Entries stay for the controller's lifetime.
            if (_gachaRecipeMap.TryGetValue(gachaId, out GIRecipeOpenGacha gachaRecipe))
                return gachaRecipe;

            using (var gachaRecipes = PooledList<GIRecipeOpenGacha>.Get())
            {
                // Recipes are matched by the id's hash, not the id itself, so ApplicableToHash
                // must hold values produced by the same string hash.
                var gachaIdHashCode = gachaId.GetHashCode();
                _gameItemFacade.GetGameItemsByTypeNonAlloc(gachaRecipes);
                for (int i = 0; i < gachaRecipes.Count; i++)
                {
                    if (gachaRecipes[i].ApplicableToHash.Contains(gachaIdHashCode))
                    {
                        // The first matching recipe in list order wins.
                        _gachaRecipeMap.Add(gachaId, gachaRecipes[i]);
                        return gachaRecipes[i];
                    }
                }
            }

            _gachaRecipeMap.Add(gachaId, null);
            return null;
        }

        private void UpdateSpinRecipe()
        {
            // Needs a non-null CurrentGacha, which SelectGacha checks before calling.
            SpinGachaRecipe = GetRecipeForGachaId(CurrentGacha.Id);
            if (SpinGachaRecipe == null)
            {
                CostResource = null;
                // With no recipe, SpinGachaRecipe stays null, so CanSpin is false. The amount of 1
                // is only a displayed fallback.
                CostResourceAmountToSpin = 1;
                string errorMessage = $"No GIRecipeOpenGacha for gachaId={CurrentGacha.Id} from gachaTag={CurrentGachaTag}";
                Debug.LogError(errorMessage);
            }
            else
            {
                // Only the first ingredient defines the cost, so the recipe must have at least one
                // ingredient.
                RecipeIngredient ingredient = SpinGachaRecipe.Ingredients[0];

                var gameItemFacade = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>();
                CostResource = gameItemFacade.GetGameItemById(ingredient.ItemId);
                CostResourceAmountToSpin = ingredient.Amount;
            }
        }

        public PrioritizedModelReference SelectGacha(string gachaTag)
        {
            UpdateGachaInfo(gachaTag);

            if (CurrentGacha == null)
                return null;

            UpdateSpinRecipe();

            MessageRouter.RaiseMessage(new RegionSelectedMessage
            {
                Origin = RegionSelectedMessage.EOrigin.Gacha,
                RegionId = CurrentGacha.RegionId
            });

            // The caller passes this reference on to
            // GachaRotationSystem.SetGachaConfigurationItem.
            return _currentGachaInfo;
        }

        public bool OpenGacha()
        {
            // Short-circuits, so the service is not called when CanSpin fails. If the service
            // rejects the spin, no ticket is consumed and the wait flag stays clear.
            if (!CanSpin() || !_gachaService.OpenGacha(CurrentGacha.Id, SpinGachaRecipe.Id))
                return false;

            // The ticket is consumed before the result is known. OnDropMessageListener reverses
            // this when the drop reports failure.
            _playerInventoryFacade.Token.ConsumeTicket(SpinGachaRecipe);

            MessageRouter.RaiseMessage(new GachaSpinMessage());

            // Blocks further spins through CanSpin until the drop callback arrives.
            WaitingGachaDrop = true;

            return true;
        }

        public void OnDropMessageListener(GachaDropMessage msg)
        {
            // Cleared first, so spinning is re-enabled even when the item lookup below fails and
            // returns early.
            WaitingGachaDrop = false;
            LastGachaDrop = msg;
            
            if(msg.Success)
            {
                GIBaseItem gameItemById = _gameItemFacade.GetGameItemById(msg.ItemId);
                if (gameItemById == null)
                {
                    var errorMsg = $"Invalid item drop. Expected a GIBaseItem got [{msg}].";
                    Debug.LogError(errorMsg);
                    // This early return neither re-raises the message nor restores the ticket.
                    return;
                }

                // Fills in these fields before the message is re-raised below, so its listeners
                // see the type and name.
                msg.ItemType = gameItemById.Type;
                msg.ItemName = gameItemById.Name;

                MessageRouter.RaiseMessage(new HUDInfoPreviewMessage(_gameItemFacade.GetGameItemById(msg.ItemId)));
            }
            else
            {
                // Reverses the consumption from OpenGacha, using the recipe selected at the moment
                // the drop arrives.
                _playerInventoryFacade.Token.UndoConsumeTicket(SpinGachaRecipe);
            }

            MessageRouter.RaiseMessage(msg);
        }

        public void ResetLock() => SetLockState(false);

        /// <summary>
        /// Does the same as ResetLock, then also broadcasts a reset.
        /// </summary>
        public void ResetGacha()
        {
            SetLockState(false);
            MessageRouter.RaiseMessage(new GachaResetMessage());
        }

        public void SetLockState(bool locked)
        {
            _locked = locked;
            MessageRouter.RaiseMessage(new GachaLockedMessage { Locked = locked });
        }

        public bool CanSpin()
        {
            return !_locked &&
                   SpinGachaRecipe != null &&
                   !WaitingGachaDrop;
        }
    }
}
