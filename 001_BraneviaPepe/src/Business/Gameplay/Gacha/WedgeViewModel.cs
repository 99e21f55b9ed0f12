/*
 * Loads the icon sprite for one gacha wedge and exposes it through bindings, along with the
 * character game item whose name matches the loaded asset and that character's tazo index. SetData
 * must run first, since OnShow uses the stored wedge without a check. OnShow requests the icon
 * asynchronously and keeps the returned handle. OnAssetLoaded applies a result only when it comes
 * from that current handle, and OnHide clears the sprite and unloads the handle.
 */
using System;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Gacha
{
    public class WedgeViewModel : ViewModel
    {
        public PropertyBinding<Sprite> SpriteBinding;
        public PropertyBinding<bool> IsLoading;
        public PropertyBinding<bool> IsCharacterBinding;
        public PropertyBinding<GICharacter> CharacterGameItem;
        public PropertyBinding<Indexed2DValue> TazoIndex;
        private GachaWedge _gachaWedge;
        private IAssetHandle _handle;
        public override void SetData(object data)
        {
            base.SetData(data);

            // The as cast yields null both for null data and for an object of another type, so
            // either case throws below.
            _gachaWedge = data as GachaWedge;

            if (_gachaWedge == null)
            {
                throw new ArgumentException("No GachaWedge received.");
            }
        }

        public override void OnShow()
        {
            string assetKey;

            if (_gachaWedge.AssetsMap.TryGetValue(EAssetType.Icon, out assetKey))
            {
                IsLoading.Value = true;
                // Releases the handle from an earlier show before replacing it; the identity check
                // in OnAssetLoaded then ignores the old handle's callback.
                if (_handle != null) { _handle.Unload(); }
                _handle =
                    ServiceFactory.Instance
                    .Resolve<AssetFacade>()
                    .GetWedgeIcon(assetKey, OnAssetLoaded);
            }
            assetKey = string.Empty;
            if (_gachaWedge.AssetsMap.TryGetValue(EAssetType.Tazo, out assetKey))
            {
                // The character flag changes only when a tazo key exists; when the map has no tazo
                // entry, the flag keeps its previous value.
                this.IsCharacterBinding.Value = !string.IsNullOrEmpty(assetKey);
            }
        }

        public override void OnHide()
        {
            this.SpriteBinding.Value = null;
            if (_handle != null)
            {
                _handle.Unload();
                _handle = null;
            }

            base.OnHide();
        }

        private void OnAssetLoaded(IAssetHandle obj)
        {
            // Drops callbacks from a handle that a later OnShow replaced, or that OnHide already
            // unloaded and set to null.
            if (obj != _handle)
            {
                return;
            }
            IsLoading.Value = false;
            var sprite =
                ServiceFactory.Instance
                .Resolve<AssetFacade>()
                .GetSpriteFromAssetHandle(obj);
            if (sprite == null)
            {
                return;
            }
            SpriteBinding.Value = sprite;

            // The character is looked up by the loaded asset's name. TazoIndex keeps its old value
            // when nothing matches, while CharacterGameItem is still set, possibly to null.
            var forcefullyGrantedCharacter = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemByName(obj.Asset.name, GameItemType.Character) as GICharacter;
            
            if (forcefullyGrantedCharacter != null)
            {
                TazoIndex.Value = ServiceFactory.Instance.Resolve<CharacterFacade>().GetTazoIndexByCharacterId(forcefullyGrantedCharacter.Id, 1);
            }
            
            CharacterGameItem.Value = forcefullyGrantedCharacter;
        }
    }
}
