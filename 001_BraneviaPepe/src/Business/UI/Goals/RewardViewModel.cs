/*
 * Turns a reward source (a GIItemDropEntity, a RewardDrop or a RewardInfoItem) into values for the
 * bound properties of one reward cell. SetData picks the handling by source type and compares the
 * source with the cached ViewData. Only when they differ does it reset and rebuild that cache, but
 * it recomputes the owned-amount text on every call. OnShow then copies the cache into the
 * PropertyBindings, pushing everything but OwnedAmount only when the last SetData saw a change, so
 * SetData must come before OnShow. Facades and localized strings live in one static object shared
 * by all instances, and a group icon may load asynchronously into RawTexture.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI.Rewards;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;
using GIModel = Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.GIModel;

namespace Branevia.Pepe.Business.UI.Goals
{
    public class RewardViewModel : ViewModel
    {
        /// <summary>
        /// Cache of everything the cell shows, filled by the LoadViewDataFrom overloads and read by
        /// HasChanged and OnShow, so unchanged data does not have to be rebound.
        /// </summary>
        internal struct ViewData
        {
            public string GameItemName;

            public string Amount;

            /// <summary>
            /// Raw bounds of the drop amount, kept so HasChanged can compare numbers rather than
            /// the formatted Amount text.
            /// </summary>
            public int MinAmountValue;

            public int MaxAmountValue;

            public bool IsCharacter;

            public bool IsSpecial;

            public bool IsCrate;

            public bool IsXP;

            public Indexed2DValue TazoIndex;

            public Sprite Icon;

            public GICharacter CharacterGameItem;

            public GIModel GameItem;

            public string OwnedAmount;

            public void Reset()
            {
                GameItemName = string.Empty;
                Amount = string.Empty;
                Icon = null;
                GameItem = (CharacterGameItem = null);
                TazoIndex = default(Indexed2DValue);
                IsCharacter = (IsSpecial = (IsCrate = (IsXP = false)));
                // int.MinValue marks that no amount is loaded; MaxAmountValue copies it, so both
                // bounds read int.MinValue after a reset.
                MinAmountValue = int.MinValue;
                MaxAmountValue = MinAmountValue;
                OwnedAmount = string.Empty;
            }
        }

        /// <summary>
        /// Built by the first SetData and held in a static field, so the services are resolved and
        /// the two messages localized once for all instances.
        /// </summary>
        internal class RewardViewModelSharedResources
        {
            public const string LocaleKeyYouOwnX = "info_detailed_lookup_you_own_text";

            public const string LocaleKeyMaxRank = "progress_info_max_rank";

            public readonly string LocalizedMsgYouOwnX;

            public readonly string LocalizedMsgMaxRank;

            public readonly InventoryFacade InventoryFacade;

            public readonly CharacterFacade CharacterFacade;

            public readonly AssetFacade AssetFacade;

            public readonly GameItemFacade GameItemFacade;

            public RewardViewModelSharedResources()
            {
                GameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
                InventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
                CharacterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
                AssetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
                LocalizationService localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
                // LocalizedMsgYouOwnX is later used as a string.Format pattern with one argument;
                // LocalizedMsgMaxRank is shown as is.
                LocalizedMsgYouOwnX = localizationService.Localize("info_detailed_lookup_you_own_text");
                LocalizedMsgMaxRank = localizationService.Localize("progress_info_max_rank");
            }
        }

        public PropertyBinding<string> GameItemName;

        public PropertyBinding<string> Amount;

        public PropertyBinding<string> OwnedAmount;

        public PropertyBinding<string> BundleAssetPath;

        public PropertyBinding<bool> IsCharacter;

        public PropertyBinding<bool> IsSpecialDrop;

        public PropertyBinding<bool> ShowXpIcon;

        public PropertyBinding<bool> IsCrate;

        public PropertyBinding<bool> IsCrateOrCharacter;

        public PropertyBinding<bool> EnableRawImage;

        public PropertyBinding<Sprite> Icon;

        public PropertyBinding<Texture2D> RawTexture;

        public PropertyBinding<Indexed2DValue> TazoIndex;

        public PropertyBinding<GICharacter> CharacterGameItem;

        public PropertyBinding<GIModel> GameItem;

        private ViewData _viewData;

        /// <summary>
        /// Shared by every RewardViewModel; it is null until the first SetData and again after any
        /// instance's OnDestroy.
        /// </summary>
        private static RewardViewModelSharedResources _sharedResources;

        /// <summary>
        /// Handle of the async group-icon load; ResetViewData and OnHide unload and clear it.
        /// </summary>
        private IAssetHandle _handle;

        /// <summary>
        /// Result of the last SetData comparison; OnShow rebinds everything except OwnedAmount only
        /// when this is true.
        /// </summary>
        private bool _hasChanged;

        /// <summary>
        /// Loads the embedded drop first, then for a group replaces the name with DescriptionKey
        /// and the icon with the group's setup icon.
        /// </summary>
        private void LoadViewDataFrom(RewardInfoItem data)
        {
            LoadViewDataFrom(data.Drop);
            if (data.IsGroup)
            {
                _viewData.GameItemName = data.DescriptionKey;
                AssetFacade assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
                _viewData.Icon = assetFacade.GetGameItemSetupIconById(data.Icon, AssetFacade.EIconType.Regular);
                // A found sprite keeps the raw image off; with no sprite the raw image is enabled
                // and a texture with the same id is requested, arriving later in OnIconLoaded.
                EnableRawImage.Value = (_viewData.Icon == null);
                if (EnableRawImage.Value)
                {
                    _handle = assetFacade.GetAssetByIdAsync<Texture2D>(data.Icon, OnIconLoaded);
                }
            }
        }

        private void OnIconLoaded(Texture2D asset, string id)
        {
            // Sets RawTexture directly, so the texture appears whenever the load finishes, without
            // waiting for OnShow.
            RawTexture.Value = asset;
        }

        public void OnTooltipClick(RectTransform clickedRect)
        {
            // Does nothing until an item is loaded; otherwise it raises a tooltip message anchored
            // at the clicked rect.
            if (_viewData.GameItem != null)
            {
                MessageRouter.RaiseMessage(new ShowRewardTooltipMessage(clickedRect, _viewData.GameItem as GIBaseItem));
            }
        }

        public void OnRewardClick()
        {
            if (_viewData.GameItem == null)
            {
                return;
            }
            GameItemType type = _viewData.GameItem.Type;
            // Only these seven item types open the info popup; any other type, such as Crate,
            // leaves the click without effect.
            if (type == GameItemType.Material || type == GameItemType.AccountExperience || type == GameItemType.CharacterPiece || type == GameItemType.Token || type == GameItemType.Currency || type == GameItemType.PlayerTitle || type == GameItemType.Potion)
            {
                InfoRewardPopupData popupdata = new InfoRewardPopupData
                {
                    GameItem = _viewData.GameItem,
                    OnDisposeDelegate = UIManagerUtils.CreateChangeToCurrentStateAction()
                };
                UIManager.Instance.ChangeState("INFO_REWARDS_POPUP", popupdata);
            }
        }

        private void LoadViewDataFrom(GIItemDropEntity data)
        {
            // Adapts an entity to a drop with a fixed amount: Amount 5 gives Min 5 and Max 5, so
            // the cell shows a single number.
            RewardDrop reward = new RewardDrop
            {
                Min = data.Amount,
                Max = data.Amount,
                IsSpecial = data.IsSpecialDrop,
                ItemId = data.ItemId
            };
            LoadViewDataFrom(reward);
        }

        /// <summary>
        /// Builds the cache from a drop. A character piece is shown as its character, taking the
        /// name, tazo index and id from the character; any other item uses its own name and id, and
        /// account experience is flagged as XP.
        /// </summary>
        private void LoadViewDataFrom(RewardDrop data)
        {
            _viewData.Reset();
            _viewData.IsSpecial = data.IsSpecial;
            GIBaseItem brandNewGameItem = data.GetGameItem();
            GameItemFacade gameItemFacade = _sharedResources.GameItemFacade;
            CharacterFacade characterFacade = _sharedResources.CharacterFacade;
            AssetFacade assetFacade = _sharedResources.AssetFacade;
            string gameItemId = null;
            GICharacterPiece charPieceGI = data.GetGameItem() as GICharacterPiece;
            _viewData.IsCharacter = (charPieceGI != null);
            if (_viewData.IsCharacter)
            {
                _viewData.CharacterGameItem = (gameItemFacade.GetGameItemById(charPieceGI.CharacterId, GameItemType.Character) as GICharacter);
                _viewData.TazoIndex = characterFacade.GetTazoIndexByCharacterId(charPieceGI.CharacterId);
                // The name holds a localization key built as the item name plus "_name"; a
                // character named hero gives hero_name.
                _viewData.GameItemName = string.Format("{0}_name", _viewData.CharacterGameItem.Name);
                gameItemId = charPieceGI.CharacterId;
            }
            else if (brandNewGameItem != null)
            {
                _viewData.GameItemName = string.Format("{0}_name", brandNewGameItem.Name);
                gameItemId = brandNewGameItem.Id;
                _viewData.IsXP = (brandNewGameItem.Type == GameItemType.AccountExperience);
            }
            if (brandNewGameItem != null)
            {
                // Only XP items get a sprite icon here; other items leave Icon null.
                if (_viewData.IsXP)
                {
                    _viewData.Icon = assetFacade.GetGameItemSetupIconById(gameItemId);
                }
                // GameItem stays null when the drop resolves to no item, so the next HasChanged
                // reports a change.
                _viewData.GameItem = data.GetGameItem();
                _viewData.IsCrate = (data.GetGameItem().Type == GameItemType.Crate);
            }
            _viewData.MinAmountValue = data.Min;
            _viewData.MaxAmountValue = data.Max;
            // Different bounds give a range; Min 2 and Max 5 give the two ToUnitPresentation
            // results joined by a dash, such as 2-5. Equal bounds give one value.
            _viewData.Amount = ((data.Min != data.Max) ? $"{data.Min.ToString().ToUnitPresentation()}-{data.Max.ToString().ToUnitPresentation()}" : data.Min.ToString().ToUnitPresentation());
        }

        /// <summary>
        /// Runs on every SetData, because owned counts can change while the drop stays the same. It
        /// reads _viewData.IsCharacter, so it must run after any reload of the cache.
        /// </summary>
        private void UpdateOwnedAmount(string gameItemId, bool isGroup)
        {
            InventoryFacade inventoryFacade = _sharedResources.InventoryFacade;
            CharacterFacade characterFacade = _sharedResources.CharacterFacade;
            if (isGroup)
            {
                _viewData.OwnedAmount = string.Empty;
            }
            else if (_viewData.IsCharacter)
            {
                CharacterDataInfo charDataInfo = characterFacade.GetCharacterByCharPieceId(gameItemId);
                // An unlocked character whose PiecesToUpgradeQuality is negative counts as max
                // rank and shows the max-rank message instead of a count.
                bool maxRank = charDataInfo.Unlocked && charDataInfo.PiecesToUpgradeQuality() < 0;
                if (maxRank)
                {
                    _viewData.OwnedAmount = _sharedResources.LocalizedMsgMaxRank;
                }
                else
                {
                    // A locked character counts pieces toward unlocking and an unlocked one toward
                    // the next quality; 12 pieces owned with 20 needed reads 12/20 inside the
                    // you-own message.
                    int piecesNeeded = charDataInfo.Unlocked ? charDataInfo.PiecesToUpgradeQuality() : charDataInfo.PiecesToUnlock();
                    string ownedPieces = charDataInfo.Pieces.ToString().ToUnitPresentation();
                    string ownedPiecesAndNeeded = $"{ownedPieces:N0}/{piecesNeeded:N0}";
                    _viewData.OwnedAmount = string.Format(_sharedResources.LocalizedMsgYouOwnX, ownedPiecesAndNeeded);
                }
            }
            else
            {
                PlayerItem inventoryItem = inventoryFacade.GetItem(gameItemId);
                // An item missing from the inventory shows 0; otherwise the quantity is formatted
                // with group separators (N0).
                _viewData.OwnedAmount = string.Format(_sharedResources.LocalizedMsgYouOwnX, (inventoryItem != null) ? $"{inventoryItem.Quantity:N0}" : "0");
            }
        }

        private void OnDestroy()
        {
            // Clears the static resources for every instance; the next SetData on any instance
            // rebuilds them.
            _sharedResources = null;
        }

        /// <summary>
        /// Dispatches on the runtime type of data. Each known type is compared with the cache,
        /// reloaded only on change and given a fresh owned amount; any other value, null included,
        /// clears the cache and marks it changed, so OnShow binds empty values.
        /// </summary>
        public override void SetData(object data)
        {
            if (_sharedResources == null)
            {
                _sharedResources = new RewardViewModelSharedResources();
            }
            if (data is GIItemDropEntity entityData)
            {
                _hasChanged = HasChanged(entityData);
                if (_hasChanged)
                {
                    // ResetViewData also unloads any earlier async icon handle before a new load
                    // can start.
                    ResetViewData();
                    LoadViewDataFrom(entityData);
                }
                UpdateOwnedAmount(entityData.ItemId, false);
                return;
            }
            if (data is RewardDrop drop)
            {
                _hasChanged = HasChanged(drop);
                if (_hasChanged)
                {
                    ResetViewData();
                    LoadViewDataFrom(drop);
                }
                UpdateOwnedAmount(drop.ItemId, false);
                return;
            }
            RewardInfoItem rewardData = data as RewardInfoItem;
            if (rewardData != null)
            {
                // An empty cache forces a reload; otherwise change is judged only by the inner
                // drop, not by the group's description or icon.
                _hasChanged = (_viewData.GameItem == null || HasChanged(rewardData.Drop));
                if (_hasChanged)
                {
                    ResetViewData();
                    LoadViewDataFrom(rewardData);
                }
                UpdateOwnedAmount(rewardData.Drop.ItemId, rewardData.IsGroup);
                return;
            }
            ResetViewData();
            _hasChanged = true;
        }

        private bool HasChanged(GIItemDropEntity itemDrop)
        {
            // True when nothing is cached or the item hash, the special flag or the amount
            // differs; an entity has one amount, which is compared with MinAmountValue.
            return _viewData.GameItem == null || _viewData.GameItem.HashId != itemDrop.HashId || _viewData.IsSpecial != itemDrop.IsSpecialDrop || _viewData.MinAmountValue != itemDrop.Amount;
        }

        private bool HasChanged(RewardDrop rewardDrop)
        {
            // A drop that resolves to no item always counts as changed, and both amount bounds are
            // compared.
            return _viewData.GameItem == null || rewardDrop.GetGameItem() == null || _viewData.GameItem.HashId != rewardDrop.GetGameItem().HashId || _viewData.IsSpecial != rewardDrop.IsSpecial || _viewData.MinAmountValue != rewardDrop.Min || _viewData.MaxAmountValue != rewardDrop.Max;
        }

        /// <summary>
        /// Unlike OnHide, this always clears GameItem through Reset, whether or not a handle
        /// exists.
        /// </summary>
        private void ResetViewData()
        {
            _viewData.Reset();
            RawTexture.Value = null;
            EnableRawImage.Value = false;
            if (_handle != null)
            {
                _handle.Unload();
                _handle = null;
            }
        }

        public override void OnShow()
        {
            // Pushed on every show because UpdateOwnedAmount runs on every SetData, even when
            // nothing else changed.
            OwnedAmount.Value = _viewData.OwnedAmount;
            if (_hasChanged)
            {
                base.OnShow();
                IsCharacter.Value = _viewData.IsCharacter;
                IsSpecialDrop.Value = _viewData.IsSpecial;
                CharacterGameItem.Value = _viewData.CharacterGameItem;
                GameItem.Value = _viewData.GameItem;
                GameItemName.Value = _viewData.GameItemName;
                TazoIndex.Value = _viewData.TazoIndex;
                ShowXpIcon.Value = _viewData.IsXP;
                Icon.Value = _viewData.Icon;
                IsCrate.Value = _viewData.IsCrate;
                // True when the reward is either a crate or a character.
                IsCrateOrCharacter.Value = (_viewData.IsCrate || _viewData.IsCharacter);
                Amount.Value = _viewData.Amount;
            }
        }

        /// <summary>
        /// The raw texture is released on hide, and the cached item is cleared so the next
        /// SetData reloads it.
        /// </summary>
        public override void OnHide()
        {
            RawTexture.Value = null;
            EnableRawImage.Value = false;
            if (_handle != null)
            {
                _handle.Unload();
                _handle = null;
                // GameItem is cleared only when a handle existed, that is after a group icon had
                // to be loaded as a texture; other cells keep their cache and skip the reload.
                _viewData.GameItem = null;
            }
            base.OnHide();
        }
    }
}
