/*
 * Fills icon bindings for any game item model. SetData keeps the data as a GIModel, and OnShow
 * turns it into type flags, a name key and one of three displays. Characters and character pieces
 * get a setup icon, an evolution level and a tazo index. Regions get a mesh-material icon and tazo
 * plus a localized name. Other items that are not unlockers get a setup icon.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Game.Config.Character;
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    public class GIModelIconViewModel : ViewModel
    {
        #region Public
        
        public bool UpdateCharacterTazo;
        public PropertyBinding<Sprite> Icon;
        public PropertyBinding<string> Text;
        public PropertyBinding<bool> IsCharacter;
        public PropertyBinding<bool> IsRegion;
        public PropertyBinding<bool> IsBuilding;
        public PropertyBinding<int> CharacterTazo;
        public PropertyBinding<MeshMaterialInfo> RegionIcon;
        public PropertyBinding<MeshMaterialInfo> RegionTazo;
        public PropertyBinding<GICharacter> CharacterGameItem;
        public PropertyBinding<GIModel> GameItem;
        public PropertyBinding<Indexed2DValue> TazoIndex;

        public PropertyBinding<int> UnlockedFeatureIndex;
        
        protected GIModel _giModel;

        /// <summary>
        /// The order of this list gives UnlockedFeatureIndex: a BankUnlocker model maps to 1, and
        /// any type not in the list maps to -1.
        /// </summary>
        private static readonly List<GameItemType> _unlockerGameItemTypes = new List<GameItemType>
        {
            GameItemType.AllianceUnlocker,
            GameItemType.BankUnlocker,
            GameItemType.CompetitivePlayUnlocker,
            GameItemType.SoloStarCrateUnlocker
        };

        #endregion

        public GIModelIconViewModel()
        {
            
        }

        public override void SetData(object data)
        {
            base.SetData(data);
            // A non-GIModel argument leaves _giModel null, and OnShow then skips all bindings.
            _giModel = data as GIModel;
        }

        public override void OnShow()
        {
            base.OnShow();
            if (_giModel == null)
            {
                return;
            }

            IsCharacter.Value = _giModel.Type == GameItemType.Character || _giModel.Type == GameItemType.CharacterPiece;
            IsRegion.Value = _giModel.Type == GameItemType.Region;
            IsBuilding.Value = _giModel.Type == GameItemType.Building;
            UnlockedFeatureIndex.Value = _unlockerGameItemTypes.IndexOf(_giModel.Type);
            // The default text is the model name with a "_name" suffix; the region branch below
            // replaces it with a localized region name.
            Text.Value = _giModel.Name + "_name";
            GameItem.Value = _giModel;

            if (IsCharacter.Value)
            {
                Icon.Value = ServiceFactory.Instance.Resolve<AssetFacade>().GetGameItemSetupIconById(_giModel.Id, AssetFacade.EIconType.Regular);
                var inventoryItem = ServiceFactory.Instance.Resolve<InventoryFacade>().GetItem(_giModel.Id);
                var characterInInventory = inventoryItem != null;
                // The evolution level is shown only for a character held in the inventory and only
                // when UpdateCharacterTazo is set; in every other case CharacterTazo is -1.
                if (characterInInventory && UpdateCharacterTazo)
                {
                    var playerItemCharacter = inventoryItem as PlayerItemCharacter;
                    CharacterTazo.Value = playerItemCharacter.EvolutionLevel;
                }
                else
                {
                    CharacterTazo.Value = -1;
                }

                var gameItem =_giModel as GICharacter ;
                var characterPiece = _giModel as GICharacterPiece;
                // A character piece is not itself a GICharacter, so its character is looked up by
                // CharacterId to supply the tazo index and the bound character.
                if (gameItem == null && characterPiece != null)
                {
                    gameItem = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(characterPiece.CharacterId, GameItemType.Unknown) as GICharacter;
                }

                if (gameItem != null)
                {
                    TazoIndex.Value = ServiceFactory.Instance.Resolve<CharacterFacade>().GetTazoIndexByCharacterId(gameItem.Id);
                }
                
                // Set even when null, so a piece whose character lookup fails clears the bound
                // character while TazoIndex keeps its earlier value.
                CharacterGameItem.Value = gameItem;
            }
            else if (IsRegion.Value)
            {
                RegionIcon.Value = ServiceFactory.Instance.Resolve<AssetFacade>().GetIconMeshMaterialInfoById(_giModel.Id);
                RegionTazo.Value = ServiceFactory.Instance.Resolve<AssetFacade>().GetTazoMeshMaterialInfoById(_giModel.Id);
                // A null or empty name is passed on as an empty string, and any other name in
                // lower case.
                var regionName = !string.IsNullOrEmpty(_giModel.Name) ? (_giModel.Name).ToLower() : string.Empty;
                Text.Value = ServiceFactory.Instance.Resolve<LocalizationService>().GetRegionNameFormatted(regionName);
            }
            else if(UnlockedFeatureIndex.Value == -1)
            {
                Icon.Value = ServiceFactory.Instance.Resolve<AssetFacade>().GetGameItemSetupIconById(_giModel.Id, AssetFacade.EIconType.Regular);
                
            }
        }
    }
}
