/*
 * Renders one "where to find it" card of the resources popup and navigates when its button is
 * pressed. SetData only stores the ItemSource. On its first call, OnShow resolves the services; on
 * every call it sets a layout index and picks a card filler by source type. Each filler sets the
 * title, description, image and crate flags. A null item or an unlisted type gives a blank card.
 * OnClickGo closes the popup layer and routes by the same source type, so it relies on SetData
 * having stored an item and on OnShow having resolved the services.
 */
using System;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Business.Manager.DeepLink;
using Branevia.Pepe.Common;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.ResourceSearch;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.ResourcesPopup
{
    public class FindResourcesPopupItemViewModel : ViewModel
    {
        /// <summary>
        /// These service fields stay unset until the first OnShow. Every card filler and OnClickGo
        /// reads them, so none of them can run before that.
        /// </summary>
        private AssetFacade _assetsFacade;
        private BankFacade _bankFacade;
        private InventoryFacade _inventoryFacade = null;
        private GachaFacade _gachaFacade = null;
        private LocalizationService _locale = null;
        private RegionSetup _regionSetup;

        /// <summary>
        /// Keys for card titles and descriptions. _campaignActKey and _campaignStageKey are format
        /// strings that receive a one-based index.
        /// </summary>
        [SerializeField, Header("Localization Keys")]
        private string _cratesStoreKey = "findresources_crates_store";
        [SerializeField] private string _toonsStoreKey = "find_resources_store_toons";
        [SerializeField] private string _characterTasksKey = "findresources_char_missions";
        [SerializeField] private string _acmeWheelKey = "findresources_acme_wheel";
        [SerializeField] private string _campaignActKey = "campaign_chapter_act";
        [SerializeField] private string _campaignStageKey = "find_resources_stage";
        [SerializeField] private string _storeKey = "store_loc_key";

        public PropertyBinding<int> TypeIndex;
        public PropertyBinding<int> CrateRarity;
        public PropertyBinding<string> Title;
        public PropertyBinding<string> Description;
        public PropertyBinding<string> RegionName;
        public PropertyBinding<string> CrateTimer;
        public PropertyBinding<string> RawImagePath;
        public PropertyBinding<string> DownloadableRawImagePath;
        public PropertyBinding<bool> EnableCrateTimer;
        public PropertyBinding<bool> EnableCrateStolen;
        public PropertyBinding<bool> CrateStolenIcon;
        public PropertyBinding<bool> EnableDownloadableStoreIcon;
        public PropertyBinding<ECharacterRarity> CharacterRarity;
        public PropertyBinding<Sprite> Image;
        public PropertyBinding<GICharacter> CharacterGameItem;
        public PropertyBinding<Indexed2DValue> TazoIndex;
        /// <summary>
        /// Set by SetData. It is null when the data was not an ItemSource, and OnShow then draws a
        /// blank card.
        /// </summary>
        private ItemSource _item;
        /// <summary>
        /// Guards the one-time service resolution. It is never reset, so later shows reuse the
        /// services resolved the first time.
        /// </summary>
        private bool _initialized = false;

        public FindResourcesPopupItemViewModel()
        {
        }

        public override void SetData(object data)
        {
            base.SetData(data);
            _item = data as ItemSource;
        }

        public override void OnShow()
        {
            // Services are resolved before base.OnShow and before any card filler, because every
            // filler uses them.
            if (!_initialized)
            {
                _assetsFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
                _bankFacade = ServiceFactory.Instance.Resolve<BankFacade>();
                _inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
                _gachaFacade = ServiceFactory.Instance.Resolve<GachaFacade>();
                _locale = ServiceFactory.Instance.Resolve<LocalizationService>();
                _regionSetup = RegionSetup.Instance;
                _initialized = true;
            }
            base.OnShow();
            if (_item == null)
            {
                BlankCard();
            }
            else
            {
                // TypeIndex is set before the filler runs. A filler that returns early leaves this
                // index set and the other bindings as they were.
                TypeIndex.Value = ToIndex(_item.Type);
                switch (_item.Type)
                {
                    case ESourceType.Crate:
                        CrateCard();
                        break;
                    case ESourceType.CharacterTask:
                        CharTasksCard();
                        break;
                    case ESourceType.Gacha:
                        GachaCard();
                        break;
                    case ESourceType.CrateStore:
                        CrateStoreCard();
                        break;
                    case ESourceType.CampaignStage:
                        CampaignStageCard();
                        break;
                    case ESourceType.ToonStore:
                        ToonStoreCard();
                        break;
                    case ESourceType.ReverseLookupFallback:
                        ReverseLookupFallbackCard();
                        break;
                    case ESourceType.StoreProduct:
                        StoreCard();
                        break;
                    default:
                        BlankCard();
                        break;
                }
            }
        }

        /// <summary>
        /// Maps a source type to a layout slot: crate 1, character task 2, gacha 3. All store,
        /// campaign and fallback types share 4, and anything else gets 0, the blank layout.
        /// </summary>
        private int ToIndex(ESourceType itemType)
        {
            switch (itemType)
            {
                case ESourceType.Crate: return 1;
                case ESourceType.CharacterTask: return 2;
                case ESourceType.Gacha: return 3;
                case ESourceType.CrateStore:
                case ESourceType.CampaignStage:
                case ESourceType.ToonStore:
                case ESourceType.ReverseLookupFallback:
                case ESourceType.StoreProduct:
                    return 4;
                default: return 0;
            }
        }

        private void ToonStoreCard()
        {
            // SourcePlayerModel is not read here, but OnClickGo casts it to the store to open. A
            // missing Source or model leaves the card unfilled and logs a warning.
            if (_item.Source == null)
            {
                Debug.LogWarning("[Could not show ToonStore's card] 'Source' must not be null!");
                return;
            }
            if (_item.SourcePlayerModel == null)
            {
                Debug.LogWarning("[Could not show ToonStore's card] 'SourcePlayerModel' must not be null!");
                return;
            }
            EnableCrateTimer.Value = false;
            EnableCrateStolen.Value = false;
            CrateStolenIcon.Value = false;
            // A title supplied by the source replaces the default toon store key. Either one goes
            // through Localize.
            if (string.IsNullOrEmpty(_item.LocalizedTitle))
            {
                Title.Value = _locale.Localize(_toonsStoreKey);
            }
            else
            {
                Title.Value = _locale.Localize(_item.LocalizedTitle);
            }
            Description.Value = _locale.Localize(_item.Source.Name);
            RawImagePath.Value = _assetsFacade.GetMappedAssetUnityPath((GIBaseProduct) _item.Source, EAssetType.Icon, "Assets/UI/Textures/Shop/");
        }

        private void CrateStoreCard()
        {
            if (_item.Source == null)
            {
                Debug.LogWarning("[Could not show CrateStore's card] 'Source' must not be null!");
                return;
            }
            if (_item.SourcePlayerModel == null)
            {
                Debug.LogWarning("[Could not show CrateStore's card] 'SourcePlayerModel' must not be null!");
                return;
            }
            EnableCrateTimer.Value = false;
            EnableCrateStolen.Value = false;
            CrateStolenIcon.Value = false;
            // This title always uses the crate store key; LocalizedTitle is ignored, unlike on the
            // toon store card.
            Title.Value = _locale.Localize(_cratesStoreKey);
            Description.Value = _locale.Localize(_item.Source.Name);
            RawImagePath.Value = _assetsFacade.GetMappedAssetUnityPath((GIBaseProduct) _item.Source, EAssetType.Icon, "Assets/UI/Textures/Shop/");
        }

        private void CampaignStageCard()
        {
            if (_item.Source == null)
            {
                Debug.LogWarning("[Could not show Campaign's card] 'Source' must not be null!");
                return;
            }
            // This card requires Source to be a GIStage and RelatedItems to start with a
            // StageInfo, since both casts use 'as' and their members are read directly.
            var sourceAsStage = _item.Source as Core.PepePlatform.Services.GameItem.BattleModes.GIStage;
            var stage = _item.RelatedItems[0] as Branevia.Pepe.Business.Gameplay.Inventory.Campaign.StageInfo;
            EnableCrateStolen.Value = false;
            EnableCrateTimer.Value = false;
            CrateStolenIcon.Value = false;
            // Act and stage numbers are one-based positions in their parent lists, e.g. the act at
            // index 2 of its chapter shows as 3.
            Title.Value = string.Format(_locale.Localize(_campaignActKey), stage.Act.Chapter.Acts.IndexOf(stage.Act) + 1);
            Description.Value = string.Format(_locale.Localize(_campaignStageKey), stage.Act.Stages.IndexOf(stage) + 1);
            RegionName.Value = _locale.Localize(sourceAsStage.RelatedRegion);
            // The image comes from the act's game item, not the stage's, using the FindResources
            // asset type and the campaign folder.
            RawImagePath.Value = _assetsFacade.GetMappedAssetUnityPath(stage.Act.GameItem, EAssetType.FindResources, "Assets/UI/Textures/Campaign/");
        }

        private void CrateCard()
        {
            // Each early return leaves the bindings as they were. This happens when there is no
            // related item, when the first one is not a GIBaseItem, or when its bank has no crate.
            if (_item.RelatedItems.Count == 0)
            {
                return;
            }
            var gameItem = _item.RelatedItems[0] as GIBaseItem;
            if (gameItem == null)
            {
                return;
            }
            // The first related item's id identifies the bank building. That bank supplies the
            // crate and the region name.
            var element = _bankFacade.GetBankById(gameItem.Id);
            var crate = element.GetCrate();
            if (crate == null)
            {
                return;
            }
            var regionInfo = _regionSetup.GetRegion(element.RegionId);

            // Source is cast directly to GICrate, so this card requires a crate source.
            var source = (GICrate) _item.Source;
            Title.Value = _locale.Localize(source.Name);
            Description.Value = string.Empty;
            RegionName.Value = regionInfo.RegionName;
            // Rarity is bound as the enum's integer value. The icon requested next reaches Image
            // only through OnCrateLoaded.
            CrateRarity.Value = (int)source.Rarity;

            //Load the sprite
            _assetsFacade.GetAssetFromAssetMapByType(source.Name, source.AssetsMap, OnCrateLoaded, EAssetType.Icon);
            EnableCrateStolen.Value = false;
            CrateStolenIcon.Value = false;

            // Remaining whole seconds, clamped at zero, with both times in milliseconds. Ready at
            // 125000 with server time 60500 gives 64500 ms, which divides to 64 s. A crate that is
            // already ready gives 0 rather than a negative time.
            var timeSeconds = Math.Max(0, (int) ((crate.ReadyAtMillis - ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime()) / 1000L));
            CrateTimer.Value = TimeFormat.FormatTime(timeSeconds, ServiceFactory.Instance.Resolve<LocalizationService>());

            // Only crate cards turn the timer on; every other filler turns it off.
            EnableCrateTimer.Value = true;
        }

        /// <summary>
        /// Picks the description in this order: the product's TITLE localization key, then its
        /// ProductTitle, then the model's Name, each passed through Localize. A model that is not a
        /// GIBaseProduct goes straight to its Name.
        /// </summary>
        private string GetStoreProductName(GIModel storeItemModel)
        {
            var giBaseProduct = storeItemModel as GIBaseProduct;
            if (giBaseProduct != null)
            {
                string localizationKey = giBaseProduct.GetLocalizationKey("TITLE");
                if (!string.IsNullOrEmpty(localizationKey))
                {
                    return _locale.Localize(localizationKey);
                }
                if (!string.IsNullOrEmpty(giBaseProduct.ProductTitle))
                {
                    return _locale.Localize(giBaseProduct.ProductTitle);
                }
            }
            return _locale.Localize(storeItemModel.Name);
        }

        private void StoreCard()
        {
            if (_item.Source == null)
            {
                Debug.LogWarning("[Could not show CrateStore's card] 'Source' must not be null!");
                return;
            }
            EnableCrateTimer.Value = false;
            EnableCrateStolen.Value = false;
            CrateStolenIcon.Value = false;
            if (string.IsNullOrEmpty(_item.LocalizedTitle))
            {
                Title.Value = _locale.Localize(_storeKey);
            }
            else
            {
                Title.Value = _locale.Localize(_item.LocalizedTitle);
            }
            Description.Value = GetStoreProductName(_item.Source);
            // A non-empty IconUrl switches the view to the downloadable icon and sets only that
            // path. Otherwise the mapped shop asset path is bound as the raw image.
            if (!string.IsNullOrEmpty(_item.IconUrl))
            {
                EnableDownloadableStoreIcon.Value = true;
                DownloadableRawImagePath.Value = _item.IconUrl;
            }
            else
            {
                EnableDownloadableStoreIcon.Value = false;
                RawImagePath.Value = _assetsFacade.GetMappedAssetUnityPath((GIBaseProduct) _item.Source, EAssetType.Icon, "Assets/UI/Textures/Shop/");
            }
        }

        private void OnCrateLoaded(Pepe.Common.AssetBundleSystem.IAssetHandle obj)
        {
            var sprite = _assetsFacade.GetSpriteFromAssetHandle(obj);
            Image.Value = _assetsFacade.SafeLoadCrateSprite(sprite);
        }

        private void CharTasksCard()
        {
            // FirstOrDefault handles an empty list, and with no related character the description
            // is empty. Otherwise the key is the source name and the character name joined by an
            // underscore and lower-cased, e.g. "Mission" and "Hero" give "mission_hero".
            var relatedCharacter = _item.RelatedItems.FirstOrDefault() as GIBaseItem;

            Title.Value = _locale.Localize( _characterTasksKey );
            Description.Value = relatedCharacter == null ? string.Empty : _locale.Localize( ( _item.Source.Name + "_" + relatedCharacter.Name ).ToLower() );
            Image.Value = _assetsFacade.GetGameItemSetupIconById( _item.Source.Id, AssetFacade.EIconType.Regular );
            // Source is cast to GICharacter for rarity and the game item binding, so this card
            // requires a character source. The icon and tazo index are looked up by the same
            // source id.
            CharacterRarity.Value = ((GICharacter)_item.Source).Rarity;
            TazoIndex.Value = ServiceFactory.Instance.Resolve<CharacterFacade>().GetTazoIndexByCharacterId(_item.Source.Id);
            CharacterGameItem.Value = (GICharacter) _item.Source;
            EnableCrateTimer.Value = false;
            EnableCrateStolen.Value = false;
            CrateStolenIcon.Value = false;
        }

        private void GachaCard()
        {
            // The gacha is handled by its tag. The description key is the tag plus "_name", the
            // icon path comes from the tag, and OnClickGo opens the gacha by the same tag.
            string gachaTag = _gachaFacade.GetGachaTagByGachaId(_item.Source.Id);

            Title.Value = _locale.Localize( _acmeWheelKey );
            Description.Value = _locale.Localize( gachaTag + "_name" );
            RawImagePath.Value = _assetsFacade.GetGachaIconPathByTag(gachaTag);
            EnableCrateTimer.Value = false;
            EnableCrateStolen.Value = false;
            CrateStolenIcon.Value = false;
        }

        private void ReverseLookupFallbackCard()
        {
            // Every text and the image path come straight from the item. Here IconUrl is bound as
            // the raw image path, not as a downloadable icon.
            Title.Value = _locale.Localize(_item.LocalizedTitle);
            Description.Value = _locale.Localize(_item.LocalizedDescription);
            RawImagePath.Value = _item.IconUrl;
            EnableCrateTimer.Value = false;
            EnableCrateStolen.Value = false;
            CrateStolenIcon.Value = false;
        }

        private void BlankCard()
        {
            // Resets the layout to 0 and clears the texts, the image and the crate flags.
            // RawImagePath, RegionName and the character bindings are not touched.
            TypeIndex.Value = 0;
            Title.Value = string.Empty;
            Description.Value = string.Empty;
            Image.Value = null;
            EnableCrateTimer.Value = false;
            EnableCrateStolen.Value = false;
            CrateStolenIcon.Value = false;
        }

        public void OnClickGo()
        {
            UIStateResolver uiStateResolver = ServiceFactory.Instance.Resolve<UIStateResolver>();
            // The popup layer is disabled before routing for every type, even when the chosen
            // branch then finds nothing to open.
            Branevia.UI.Base.UIManager.Instance.DisableLayer((int)Pepe.Common.Util.UI.eLayers.POPUP);
            switch (_item.Type)
            {
                case ESourceType.Crate:
                    // Empty related items give null here, matching CrateCard, which checks the
                    // count.
                    var gameItem = _item.RelatedItems.FirstOrDefault() as GIBaseItem;
                    if (gameItem != null)
                    {
                        // The bank is looked up in the player inventory by the related item's id.
                        // If that entry is missing or is not a PlayerItemBuildingBank, nothing
                        // opens.
                        var element = _inventoryFacade.GetItem(gameItem.Id) as PlayerItemBuildingBank;
                        if (element != null)
                        {
                            uiStateResolver.GoToCityEntityDialog(element);
                        }
                    }
                    break;
                case ESourceType.CharacterTask:
                    // Navigates only when the inventory holds the source character as a
                    // PlayerItemCharacter.
                    var item = _inventoryFacade.GetItem(_item.Source.Id) as PlayerItemCharacter;
                    if (item != null)
                    {
                        uiStateResolver.GoToCityEntityDialog(item);
                    }
                    break;
                case ESourceType.Gacha:
                    uiStateResolver.GotoGacha(_gachaFacade.GetGachaTagByGachaId(_item.Source.Id));
                    break;
                case ESourceType.CrateStore:
                case ESourceType.ToonStore:
                case ESourceType.StoreProduct:
                    // All three store types open the store from SourcePlayerModel, cast directly
                    // to PlayerItemStore.
                    uiStateResolver.GoToStore((PlayerItemStore) _item.SourcePlayerModel);
                    break;
                case ESourceType.CampaignStage:
                    uiStateResolver.GoToStageRelatedAct(_item.Source.Id);
                    break;
                case ESourceType.ReverseLookupFallback:
                    // Fallback sources navigate through their deep link rather than through the UI
                    // state resolver.
                    DeepLinkManager.Instance.OpenUri(_item.DeepLink);
                    break;
            }
        }
    }
}
