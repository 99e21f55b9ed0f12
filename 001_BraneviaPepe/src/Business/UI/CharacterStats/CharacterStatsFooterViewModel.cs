/*
 * Drives the character stats footer, which levels up the selected character with XP potions and
 * upgrades or unlocks its quality. On show it resolves its services once, builds a level model and
 * a quality model from the selected character's info, and subscribes to messages that it removes
 * again on hide. UpdateFooterData copies both models into the bindings and runs again after every
 * potion change, animation end and relevant inventory update. Inventory messages are buffered and
 * handled one frame later, and only updates that touch this character refresh the models. Waiting
 * flags hold parts of the UI in place while the backend confirms a level-up or quality-up and
 * while the rank-up animation plays.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Assets.source.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.UI.CharacterStats.Messages;
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterStats
{
    /**
     *  CharacterStatsFooterViewModel
     *  
     *  This is the ViewModel for the footer.
     *  
     *  It handles level up and quality up actions.
     * */
    public class CharacterStatsFooterViewModel : ViewModel
    {
        public ViewModel.PropertyBinding<bool> WillLevelUp;
        public ViewModel.PropertyBinding<bool> CanDoLevelUp;
        public ViewModel.PropertyBinding<int> LevelUpGoldCost;
        public ViewModel.PropertyBinding<bool> CanAllocateXpPotions;
        public ViewModel.PropertyBinding<bool> CanConsumeAtLeastOnePotion;
        public ViewModel.PropertyBinding<IEnumerable<string>> LevelUpNotificationBadge;
        public ViewModel.PropertyBinding<bool> IsWaitingLevelUpConfirmation;

        public ViewModel.PropertyBinding<int> Level;
        public ViewModel.PropertyBinding<float> XpProportion;
        public ViewModel.PropertyBinding<string> XpLabel;
        public ViewModel.PropertyBinding<int> NextLevel;
        public ViewModel.PropertyBinding<float> NextXpProportion;
        public ViewModel.PropertyBinding<bool> IsLevelMaxed;
        public ViewModel.PropertyBinding<LevelProgressModel> ProgressData;

        public ViewModel.PropertyBinding<int> Quality;
        public ViewModel.PropertyBinding<float> CharacterPiecesProportion;
        public ViewModel.PropertyBinding<string> CharacterPiecesLabel;
        public ViewModel.PropertyBinding<bool> CanUpgradeQuality;
        public ViewModel.PropertyBinding<IEnumerable<string>> QualityNotificationBadge;
        public ViewModel.PropertyBinding<bool> HasEnoughCharacterPieces;
        public ViewModel.PropertyBinding<bool> IsUnlocked;

        public ViewModel.PropertyBinding<int> QualityUpGoldCost;
        public ViewModel.PropertyBinding<bool> QualityUpHasGoldCost;
        
        public ViewModel.PropertyBinding<IEnumerable<string>> EvolveNotificationBadge;

        public ViewModel.PropertyBinding<bool> ShowFooterButtons;
        public ViewModel.PropertyBinding<bool> NotShowRegionLockedMessage;
        public ViewModel.PropertyBinding<string> RegionLockedMessage;
        public ViewModel.PropertyBinding<bool> TriggerLevelUp;

        private CharacterDataInfo _charInfo;
        private CharacterLevelModel _levelModel;
        private CharacterQualityModel _qualityModel;

        private CollectionFacade _collectionFacade;
        private InventoryFacade _inventoryFacade;

        /// <summary>
        /// Buffers items from inventory messages until the next-frame TryToUpdateData pass reads
        /// them and clears the list; 32 is only the starting capacity.
        /// </summary>
        private readonly List<PlayerItem> _lastInventoryUpdateItems = new List<PlayerItem>(32);
        private LocalizationService _localizationService;

        /// <summary>
        /// Delay, in seconds, between a successful potion use and raising CharacterLevelUpMessage;
        /// it can be set in the inspector.
        /// </summary>
        [SerializeField] private float _levelUpAnimationWaitTime = .5f;

        /// <summary>
        /// Set once a quality upgrade is accepted; while it is true, UpdateFooterData stops before
        /// the quality bindings. RefreshQuality clears it.
        /// </summary>
        public bool IsWatingQualityUpConfirmation { get; set; }
        /// <summary>
        /// Keeps the Quality binding at its old value until CharacterRankUpAnimationEnded arrives,
        /// while the other quality bindings keep updating.
        /// </summary>
        public bool IsWatingQualityUpAnimation { get; set; }

        public override void OnShow()
        {
            base.OnShow();

            // Initialize runs before the listeners are added, so the character info and models
            // exist before any handler can use them.
            Initialize();
            
            MessageRouter.AddListener<CharacterStatsAvailablePotions>(HandleCharacterStatsAvailablePotionsMessage);
            MessageRouter.AddListener<CharacterRankUpAnimationEnded>(HandleCharacterRankUpAnimationEndedMessage);
            MessageRouter.AddListener<CharacterLevelUpAnimationEnded>(HandleCharacterLevelUpAnimationEndedMessage);
            MessageRouter.AddListener<InventoryItemsMessage>(HandleInventoryItemsMessage);
            MessageRouter.AddListener<CollectionSelectedCharacterChanged>(OnCollectionSelectedCharacterChanged);
            MessageRouter.AddListener<ErrorNotificationMessage>(OnErrorNotification);
        }

        public override void OnHide()
        {
            base.OnHide();

            MessageRouter.RemoveListener<CharacterStatsAvailablePotions>(HandleCharacterStatsAvailablePotionsMessage);
            MessageRouter.RemoveListener<CharacterRankUpAnimationEnded>(HandleCharacterRankUpAnimationEndedMessage);
            MessageRouter.RemoveListener<CharacterLevelUpAnimationEnded>(HandleCharacterLevelUpAnimationEndedMessage);
            MessageRouter.RemoveListener<InventoryItemsMessage>(HandleInventoryItemsMessage);
            MessageRouter.RemoveListener<CollectionSelectedCharacterChanged>(OnCollectionSelectedCharacterChanged);
            MessageRouter.RemoveListener<ErrorNotificationMessage>(OnErrorNotification);
        }

        private void Initialize()
        {
            // Services are resolved only on the first call, with a null _inventoryFacade as the
            // marker; later calls only rebuild the state for the currently selected character.
            if (_inventoryFacade == null)
            {
                _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
                _collectionFacade = ServiceFactory.Instance.Resolve<CollectionFacade>();
                _inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            }

            // New models are built on every call, so switching characters drops any potion
            // allocation held by the old level model.
            _charInfo = _collectionFacade.GetSelectedCharacterInfo();
            _levelModel = new CharacterLevelModel(_charInfo);
            _qualityModel = new CharacterQualityModel(_charInfo);
            
            // Clears all waiting flags so that a wait left over from the previous character cannot
            // lock the new one.
            TriggerLevelUp.Value = false;
            IsWaitingLevelUpConfirmation.Value = false;
            IsWatingQualityUpConfirmation = false;
            IsWatingQualityUpAnimation = false;

            // Fills the localized template with the player level that the character's region
            // requires.
            RegionLockedMessage.Value = string.Format(_localizationService.Localize("ui_text_char_stat_screen_region_unlocks"), _charInfo.RegionData.RequiredPlayerLevel);
            
            UpdateFooterData();
            UpdateNotificationBadges();  
        }
        
        public void EnterLevelUp()
        {
            UpdateFooterData();
        }
       
        public void ExecuteLevelUp()
        {
            // Flattens the allocation into one entry per potion used: potion A allocated 3 and
            // potion B allocated 1 gives [A, A, A, B], and potions with 0 allocated add nothing.
            List<Core.PepePlatform.Services.GameItem.Model.GIPotion> potions = _levelModel.AvailableXpPotions.SelectMany(potion => Enumerable.Repeat(potion.GameItem, potion.AllocatedAmount)).ToList();
            
            // When UseXpPotions accepts the request, the footer blocks level-up and waits for
            // OnXpPotionsConsumed; when it refuses, the allocation is reset instead.
            if (this._charInfo.UseXpPotions(potions, OnXpPotionsConsumed))
            {
                IsWaitingLevelUpConfirmation.Value = true;
                CanDoLevelUp.Value = false;
                UIManager.Instance.ChangeState("BLOCKER");
            }
            else
            {
                ResetXpPotions();
            }
        }

        /// <summary>
        /// Clears the allocation, refreshes the footer and broadcasts the remaining potions; this
        /// view model also listens for that message, so its own handler refreshes the level model
        /// with the same list.
        /// </summary>
        public void ResetXpPotions()
        {
            _levelModel.ResetXpPotions();
            UpdateFooterData();
            
            MessageRouter.RaiseMessage(new CharacterStatsAvailablePotions(_levelModel.AvailableXpPotions));
        }

        public void FindPieces()
        {
            ResourceSearchFacade searchFacade = ServiceFactory.Instance.Resolve<ResourceSearchFacade>();
            searchFacade.FindResources(_charInfo);
        }

        public void TuneUp()
        {
            UIManager.Instance.ChangeState("CHARACTER_EVOLUTION");
        }
        
        /// <summary>
        /// An unlocked character is upgraded; a locked one that can be unlocked is unlocked through
        /// the inventory facade. In any other case nothing happens.
        /// </summary>
        public void UpgradeQuality()
        {
            if (_charInfo.Unlocked)
            {
                //This will consume the pieces and level up the character
                if (!_charInfo.UpgradeQuality())
                {
                    // A refused upgrade sets no waiting flags, so the footer stays interactive.
                    return;
                }

                //This will mark the view model as 'waiting confirmation', so that no updates
                //will be possible until interaction is resumed.
                IsWatingQualityUpConfirmation = true;
                //This will mark the view model as waiting the animation of quality up. This is 
                //used to lock the correct star in place.
                IsWatingQualityUpAnimation = true;

                //propagate this event through the system
                MessageRouter.RaiseMessage(new CharacterRankUpMessage(_charInfo));
            }
            else if (_charInfo.CanUnlock)
            {
                //Trigger Unlock
                ServiceFactory.Instance.Resolve<InventoryFacade>().UnlockCharater(_charInfo);
            }
        }

        /// <summary>
        /// Potion lists from other views, or from ResetXpPotions, replace the level model's potions
        /// before the footer is refreshed.
        /// </summary>
        private void HandleCharacterStatsAvailablePotionsMessage(CharacterStatsAvailablePotions obj)
        {
            _levelModel.RefreshPotions(obj.AvailableXpPotions);
            UpdateFooterData();
        }

        private void HandleCharacterLevelUpAnimationEndedMessage(CharacterLevelUpAnimationEnded obj)
        {
            UpdateFooterData();
        }

        private void HandleCharacterRankUpAnimationEndedMessage(CharacterRankUpAnimationEnded obj)
        {
            IsWatingQualityUpAnimation = false;
            _qualityModel.Refresh();
            UpdateFooterData();
        }
        
        /// <summary>
        /// Each message schedules its own next-frame pass, but the first pass handles every
        /// buffered item and clears the list, so later passes in that frame find it empty and only
        /// update the badges.
        /// </summary>
        private void HandleInventoryItemsMessage(InventoryItemsMessage obj)
        {
            _lastInventoryUpdateItems.AddRange(obj.Items);
            EventProxy.InvokeNextFrame(TryToUpdateData);
        }

        private void TryToUpdateData()
        {
            //checks if the update is about this character
            for (int i = 0; i < _lastInventoryUpdateItems.Count; i++)
            {
                // Matches on the character's game item id; break stops the refresh from running
                // more than once per pass.
                if (_lastInventoryUpdateItems[i].ItemId == _charInfo.GameItem.Id)
                {
                    //When waiting confirmation of level up, it resets the xp potions to default value
                    if (IsWaitingLevelUpConfirmation.Value)
                    {
                        IsWaitingLevelUpConfirmation.Value = false;
                        ResetXpPotions();
                    }
                    UpdateFooterData();
                    RefreshQuality();
                    break;
                }
            }
            // Badges are refreshed after every inventory update, even when no item matched this
            // character.
            UpdateNotificationBadges();
            _lastInventoryUpdateItems.Clear();
        }

        private void RefreshQuality()
        {
            // Clearing the confirmation flag lets UpdateFooterData write the quality bindings
            // again.
            if(IsWatingQualityUpConfirmation)
            {
                IsWatingQualityUpConfirmation = false;
            }
            _qualityModel.Refresh();
            UpdateFooterData();
        }

        protected void HandleNewCharacterUnlockedMessage(NewCharacterUnlockedMessage evt)
        {
            // The null check covers messages that arrive before Initialize has set the character.
            if (_charInfo != null && evt.NewItem.ItemId == _charInfo.GameItem.Id)
            {
                Initialize();
            }
        }

        private void OnCollectionSelectedCharacterChanged(CollectionSelectedCharacterChanged obj)
        {
            Initialize();
        }

        private void UpdateFooterData()
        {
            ShowFooterButtons.Value = true;
            // The region-locked message is hidden when the inventory holds a region item whose id
            // matches the character's region.
            NotShowRegionLockedMessage.Value = _inventoryFacade.GetItemsByType(EPlayerItemType.Region)
                .Any(pr => pr.ItemId == _charInfo.RegionData.Id);
            
            WillLevelUp.Value = _levelModel.WillLevelUp;
            // Level-up and potion allocation stay disabled while a level-up confirmation is
            // pending, whatever the model reports.
            CanDoLevelUp.Value = _levelModel.CanDoLevelUp && !IsWaitingLevelUpConfirmation.Value;
            LevelUpGoldCost.Value = _levelModel.LevelUpGoldCost;
            CanAllocateXpPotions.Value = _levelModel.CanAllocateXpPotions && !IsWaitingLevelUpConfirmation.Value;
            CanConsumeAtLeastOnePotion.Value = _levelModel.CanConsumeAtLeastOnePotion;
  
            Level.Value = _levelModel.OriginalLevel;
            XpProportion.Value = _levelModel.OriginalLevelXpProportion;
            XpLabel.Value = _levelModel.CurrentXpLabel;
            NextLevel.Value = _levelModel.PreviewLevel;
            IsLevelMaxed.Value = _levelModel.IsCurrentLevelMax;

            // A new LevelProgressModel is built on every call from the preview level and its XP
            // proportion.
            ProgressData.Value = new LevelProgressModel(_levelModel.PreviewLevel, _levelModel.PreviewLevelXpProportion);
            
            // While a quality-up confirmation is pending, the quality bindings keep their previous
            // values and the quality badge is cleared.
            if (IsWatingQualityUpConfirmation)
            {
                QualityNotificationBadge.Value = null;
                return;
            }

            // During the rank-up animation, Quality keeps the old rank so the displayed star stays
            // in place; the pieces and cost bindings still update.
            if (!IsWatingQualityUpAnimation)
            {
                Quality.Value = _charInfo.Quality;
            }
            
            CharacterPiecesProportion.Value = _qualityModel.CharacterPiecesProportion;
            CharacterPiecesLabel.Value = _qualityModel.CharacterPiecesLabel;
            HasEnoughCharacterPieces.Value = _qualityModel.HasEnoughCharacterPieces;
            
            CanUpgradeQuality.Value = _qualityModel.CanUpgradeQuality;
            IsUnlocked.Value = _qualityModel.IsUnlocked;
            QualityUpGoldCost.Value = _qualityModel.QualityUpGoldCost;
            QualityUpHasGoldCost.Value = _qualityModel.QualityUpHasGoldCost;
        }

        private void UpdateNotificationBadges()
        {
            NotificationBadgeManager badgeManager = NotificationBadgeManager.Instance;
            // Each badge count is looked up by the character's game item id and then formatted for
            // its binding.
            int levelUpNotificationBadgeValue = badgeManager.GetNotificationValue<CharacterLevelUpNotificationBadgeNode>(_charInfo.GameItem.Id);
            int qualityNotificationBadgeValue = badgeManager.GetNotificationValue<CharacterQualityNotificationBadgeNode>(_charInfo.GameItem.Id);
            int evolveNotificationBadgeValue = badgeManager.GetNotificationValue<CharacterEvolutionNotificationBadgeNode>(_charInfo.GameItem.Id);
            
            LevelUpNotificationBadge.Value = InGameNotificationUtils.FormatSingle(levelUpNotificationBadgeValue);
            QualityNotificationBadge.Value = InGameNotificationUtils.FormatSingle(qualityNotificationBadgeValue);             
            EvolveNotificationBadge.Value = InGameNotificationUtils.FormatSingle(evolveNotificationBadgeValue);             
        }
        
        private void OnErrorNotification(ErrorNotificationMessage obj)
        {
            // On a RecipeIngredientMissing error, RefreshQuality clears the quality confirmation
            // flag and reloads the quality model.
            if (obj.Behaviour == EErrorBehaviour.RecipeIngredientMissing)
            {
                RefreshQuality();
            }
        }

        /// <summary>
        /// Callback passed to UseXpPotions, called with the backend's result.
        /// </summary>
        private void OnXpPotionsConsumed(bool success)
        {
            //Releases the UI block
            UIManager.Instance.DisableLayer(6);
            
            //rollback if there are errors back-end side
            if (!success)
            {
                // On failure, the waiting flag is cleared and level-up is enabled again; the
                // potion allocation is kept.
                IsWaitingLevelUpConfirmation.Value = false;
                CanDoLevelUp.Value = true;
                return;
            }

            // In case there is a level up, we show the level up animation
            if (_charInfo.Level < _levelModel.PreviewLevel)
            {
                StartCoroutine(CheckAndDispatchLevelUpMessage(_charInfo.Level, _levelModel.PreviewLevel));
            }
        }

        IEnumerator CheckAndDispatchLevelUpMessage(int currentLevel, int nextLevel)
        {
            // Waits _levelUpAnimationWaitTime before raising the message with the levels that were
            // captured when the coroutine started.
            yield return new WaitForSeconds(_levelUpAnimationWaitTime);
            //propagate this event through the system
            MessageRouter.RaiseMessage(new CharacterLevelUpMessage(_charInfo, currentLevel, nextLevel));
        }
    }
}
