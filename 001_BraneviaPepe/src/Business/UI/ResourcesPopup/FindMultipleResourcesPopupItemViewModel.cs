/*
 * Shows one row of the multi-resource search popup. SetData takes a FindResourceItem, resolves its
 * services, looks up the game item by id and fills the name, amount, icon and character bindings
 * through UpdateInfo. Find passes that single item to the resource search facade, so it depends on
 * SetData having stored both the item and the resource.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.ResourcesPopup
{
    public class FindMultipleResourcesPopupItemViewModel : ViewModel
    {
        private GameItemFacade _gameItem;
        private LocalizationService _locale;
        private GIBaseItem _item;
        private FindResourceItem _resource;
        private AssetFacade _asset;
        private ResourceSearchFacade _resourceSearch;

        public PropertyBinding<string> Name;
        public PropertyBinding<string> Amount;
        public PropertyBinding<Sprite> Icon;
        public PropertyBinding<Indexed2DValue> TazoIndex;
        public PropertyBinding<bool> IsCharacter;
        public PropertyBinding<GICharacter> CharacterGameItem;
        public PropertyBinding<GIModel> GameItem;

        public FindMultipleResourcesPopupItemViewModel()
        {
        }

        public override void SetData(object data)
        {
            base.SetData(data);

            // Services are resolved on each SetData call, before the data is checked.
            _gameItem = ServiceFactory.Instance.Resolve<GameItemFacade>();
            _locale = ServiceFactory.Instance.Resolve<LocalizationService>();
            _asset = ServiceFactory.Instance.Resolve<AssetFacade>();
            _resourceSearch = ServiceFactory.Instance.Resolve<ResourceSearchFacade>();
            
            // The 'as' cast leaves _resource null for any other data type; the lookup and
            // UpdateInfo are then skipped and the bindings are not touched.
            _resource = data as FindResourceItem;
            if (_resource != null)
            {
                _item = _gameItem.GetGameItemById(_resource.ItemId);
                UpdateInfo();
            }
        }

        public void Find()
        {
            // Requests a search for this one item by id, with the full needed amount rather than
            // the shortfall, so a row showing 3/10 still asks for 10.
            _resourceSearch.FindResources(new Dictionary<string, int> { { _item.Id, _resource.NeededAmount } });
        }

        private void UpdateInfo()
        {
            Name.Value = _locale.Localize($"{_item.Name}_name");
            // Current over needed, e.g. CurrentAmount 3 and NeededAmount 10 give "3/10".
            Amount.Value = $"{_resource.CurrentAmount}/{_resource.NeededAmount}";
            GameItem.Value = _item;
            // A character piece takes its icon and CharacterGameItem from CharacterId, not from
            // its own id, and looks up its tazo index by piece id. Any other type takes its icon
            // from the resource's ItemId.
            if (_item.Type == GameItemType.CharacterPiece)
            {
                Icon.Value = _asset.GetGameItemSetupIconById(((GICharacterPiece) _item).CharacterId, AssetFacade.EIconType.Regular);
                IsCharacter.Value = true;
                TazoIndex.Value = ServiceFactory.Instance.Resolve<CharacterFacade>().GetTazoIndexByCharacterPieceId(_item.Id);
                CharacterGameItem.Value = _gameItem.GetGameItemById(((GICharacterPiece)_item).CharacterId) as GICharacter;
            }
            else
            {
                Icon.Value = _asset.GetGameItemSetupIconById(_resource.ItemId, AssetFacade.EIconType.Regular);
                IsCharacter.Value = false;
            }
        }
    }
}
