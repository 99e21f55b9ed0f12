namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Business.Gameplay.Gacha;
    using Business.Gameplay.Gacha.Setup;
    using Business.Gameplay.Inventory;
    using Business.Gameplay.Inventory.Enumerations;
    using Business.Gameplay.StoreLink;
    using Business.Gameplay.TutorialV2;
    using Business.UI.UIMessages;
    using Common.Assets;
    using Events;
    using Facade.Gacha;
    using Messaging;
    using Services.GameItem;
    using Services.GameItem.Model;
    using Services.GameItem.Model.PrioritizedModelReference;
    using UnityEngine;
    using Util;
    using Random = UnityEngine.Random;
    using Services.GameItem.Model.Recipes;

    /// <summary>
    /// Entry point for UI code; it wires the controller, rotation system and setup loader together
    /// and adds store-link, resource-search and drop-feedback handling.
    /// </summary>
    public class GachaFacade : IDisposable
    {
        public event Action OnGachaRotated
        {
            add => _gachaRotationSystem.OnGachaRotated += value;
            remove => _gachaRotationSystem.OnGachaRotated -= value;
        }

        public event Action<string> OnGachaChanged
        {
            add => _gachaController.OnGachaChanged += value;
            remove => _gachaController.OnGachaChanged -= value;
        }

        public enum ESpinStatus
        {
            Accepted,
            Spinning,
            SpinFail,
            Ready
        }

        private readonly InventoryFacade _inventory;
        private readonly GameItemFacade _gameItem;
        private readonly AssetFacade _assetFacade;

        public const string CommonDropFeedbackConfigsPath = "data/Gachas/Wedges/DropFeedbackConfigs/Common/";
        private readonly List<WedgeDropFeedbackConfig> _commonDropFeedbackConfigs;

        public const string JackpotDropFeedbackConfigsPath = "data/Gachas/Wedges/DropFeedbackConfigs/Jackpot/";
        private readonly List<WedgeDropFeedbackConfig> _jackpotDropFeedbackConfigs;
        
        private readonly IGachaConfigurationProvider _gachaConfigurationProvider;
        private readonly IGachaSetupsProvider _gachaSetupsProvider;
        private readonly IGachaController _gachaController;
        private readonly StoreLinkFacade _storeLink;
        private readonly GachaRotationSystem _gachaRotationSystem;

        public IEnumerable<GIGacha> Gachas => _gameItem.GetGameItemsByType(GameItemType.Gacha).Cast<GIGacha>();

        public GachaDropMessage LatestDrop => _gachaController.LastGachaDrop;
        public GIGacha CurrentGacha => _gachaController.CurrentGacha;
        public GIBaseItem CostResource => _gachaController.CostResource;
        public string CurrentGachaTag => _gachaController.CurrentGachaTag;
        public int CostResourceAmountToSpin => _gachaController.CostResourceAmountToSpin;
        /// <summary>
        /// True when no spin is waiting for a server drop.
        /// </summary>
        public bool HasDrop => !_gachaController.WaitingGachaDrop;
        public TimeSpan TimeLeftToNextRotation => _gachaRotationSystem.TimeLeftToNextRotation;
        public bool CurrentGachaHasRotation => _gachaRotationSystem.CurrentGachaHasRotation;

        public GIGacha GetNextGacha(string gachaTag = null) => _gachaConfigurationProvider.GetNextGachaByTag(string.IsNullOrEmpty(gachaTag) ? CurrentGachaTag : gachaTag);
        public GIGacha GetGachaByTag(string gachaTag) => _gachaConfigurationProvider.GetGachaByTag(gachaTag);
        public IGachaSetupsProvider GetGachaSetupsProvider() => _gachaSetupsProvider;

        /// <summary>
        /// Construction resolves its dependencies from the service factory, so those services must
        /// be registered first.
        /// </summary>
        public GachaFacade()
        {
            _inventory = Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>();
            _gameItem = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>();
            _storeLink = Frictionless.ServiceFactory.Instance.Resolve<StoreLinkFacade>();
            _assetFacade = Frictionless.ServiceFactory.Instance.Resolve<AssetFacade>();

            // One loader acts as both the configuration provider and the setups provider.
            var gachaSetupLoader = new GachaSetupLoader(_inventory, _gameItem, _assetFacade);
            _gachaConfigurationProvider = gachaSetupLoader;
            _gachaSetupsProvider = gachaSetupLoader;
            _gachaController = new GachaController(_gachaConfigurationProvider, _gameItem, _inventory);
            _gachaRotationSystem = new GachaRotationSystem(_gachaConfigurationProvider);

            // Feedback configs are loaded once, split by folder into common and jackpot sets.
            _commonDropFeedbackConfigs = Resources.LoadAll<WedgeDropFeedbackConfig>(CommonDropFeedbackConfigsPath).ToList();
            _jackpotDropFeedbackConfigs = Resources.LoadAll<WedgeDropFeedbackConfig>(JackpotDropFeedbackConfigsPath).ToList();
            
            MessageRouter.AddListener<TutorialFinishedMessage>(OnTutorialFinished);
            
            string defaultTag = _gachaConfigurationProvider.GetDefaultTag();
            // With no default tag nothing is selected, so CurrentGacha stays null until a later
            // selection.
            if (!string.IsNullOrEmpty(defaultTag))
            {
                SelectGacha(defaultTag);
            }
        }
        
        private void OnTutorialFinished(TutorialFinishedMessage obj)
        {
            if (obj.StepType != Business.Gameplay.TutorialV2.Enumerations.ETutorialStepType.Gacha)
                return;

            // After the gacha tutorial step, the current tag is selected again if it still
            // resolves, otherwise the default tag.
            GIGacha currentGacha = _gachaConfigurationProvider.GetGachaByTag(CurrentGachaTag);
            SelectGacha(currentGacha == null ? _gachaConfigurationProvider.GetDefaultTag() : CurrentGachaTag);
        }

        public void SelectGacha(string gachaTag)
        {
            // The controller may return null; the rotation system then reports no rotation, and
            // RotateGacha does nothing.
            PrioritizedModelReference gachaConfigurationItem = _gachaController.SelectGacha(gachaTag);
            _gachaRotationSystem.SetGachaConfigurationItem(gachaConfigurationItem);
            _gachaRotationSystem.RotateGacha();
        }

        public PlayerItem GetTickets(GIGacha source)
        {
            GIRecipeOpenGacha recipe = _gachaController.GetRecipeForGachaId(source.Id);
            // Only the first Token-type item among the recipe's ingredients counts as tickets;
            // null when the gacha has no recipe.
            return recipe == null ? null : _inventory.GetItems(recipe.Ingredients.Select(i => i.ItemId)).FirstOrDefault(j => j.Type == EPlayerItemType.Token);
        }

        public bool OpenGacha()
        {
            // A spin that requires a store link redirects there and does not spin.
            if (_storeLink.NeedLinkToStore(_gachaController.SpinGachaRecipe))
            {
                _storeLink.LinkToStore(_gachaController.SpinGachaRecipe);
                return false;
            }

            // A material cost the player cannot cover starts a resource search instead of a spin;
            // ticket costs are left to the controller.
            if (CostResource is GIMaterial &&
                CostResourceAmountToSpin > Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>().GetItemQuantity(CostResource.Id))
            {
                var resources = new Dictionary<string, int>{{ CostResource.Id, CostResourceAmountToSpin }};
                Frictionless.ServiceFactory.Instance.Resolve<ResourceSearchFacade>().FindResources(resources);
                return false;
            }
            
            return _gachaController.OpenGacha();
        }

        public void ResetLock() => _gachaController.ResetLock();

        public void LockGacha() => _gachaController.SetLockState(true);

        public void UnlockGacha() => _gachaController.SetLockState(false);

        /// <summary>
        /// Spinning is also blocked while a rotation refresh is waiting on the server.
        /// </summary>
        public bool CanSpin() => _gachaController.CanSpin() && !_gachaRotationSystem.WaitingServerResponse;

        public bool CanChangeGachaSelection() => !_gachaController.WaitingGachaDrop && !_gachaRotationSystem.WaitingServerResponse;

        
        public WedgeDropFeedbackConfig GetLatestDropFeedbackConfig()
        {
            if (_gachaController.LastGachaDrop == null)
                return null;

            GameItemType dropGameItemType = _gachaController.LastGachaDrop.ItemType;
            // The drop's wedge index is looked up on the current gacha, so it assumes the gacha
            // has not changed since the spin.
            EGachaWedgeType dropWedgeType = CurrentGacha.GachaWedges[LatestDrop.Index].Type;
            List<WedgeDropFeedbackConfig> dropFeedbackConfig = dropWedgeType == EGachaWedgeType.Jackpot ? _jackpotDropFeedbackConfigs : _commonDropFeedbackConfigs;
            WedgeDropFeedbackConfig dropFeedback = dropFeedbackConfig.FirstOrDefault(config => config.Type == dropGameItemType);
            if (dropFeedback == null)
            {
                Debug.LogWarning($"WedgeDropFeedbackConfig not found for {dropGameItemType}. Loading Default: Unknown.");
                // Falls back to the Unknown-type config; this can still be null if that folder has
                // none.
                dropFeedback = dropFeedbackConfig.Find(config => config.Type == GameItemType.Unknown);
            }

            return dropFeedback;
        }

        public bool IsLatestDropJackpot()
        {
            if (_gachaController.CurrentGacha == null || _gachaController.LastGachaDrop == null)
                return false;

            return _gachaController.CurrentGacha.GachaWedges[_gachaController.LastGachaDrop.Index].Type == EGachaWedgeType.Jackpot;
        }

        public string GetGachaTagByGachaId(string id) => _gachaConfigurationProvider.GetGachaTagByGachaId(id);

        public void StopGachaRotationTimer() => _gachaRotationSystem.StopGachaRotationTimer();

        /// <summary>
        /// This runs one rotation check rather than the per-frame timer.
        /// </summary>
        public void StartGachaRotationTimer() => _gachaRotationSystem.RotateGacha();

        public GachaImpl GetGachaImplByTag(string gachaTag)
        {
            return _gachaSetupsProvider.GetGachaImplByTag(gachaTag);
        }
        
        public List<PrioritizedModelReference> GetGachaReferences()
        {
            return _gachaConfigurationProvider.GetGachaReferences();
        }

        public void Dispose()
        {
            MessageRouter.RemoveListener<TutorialFinishedMessage>(OnTutorialFinished);
            _gachaController.Dispose();
        }
    }
}
