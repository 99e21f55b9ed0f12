/*
 * Shows one character's card. SetData takes a player item id, looks up the character and remembers
 * it. An empty or unknown id keeps the character found earlier. When none has ever been found, the
 * game item, skin and ownership bindings are cleared and the rest keep their values. Locked
 * characters get zeroed stats and quality index -1, and unlocked ones show their player item
 * values and computed power. GoToStats selects the remembered character in the collection and
 * opens the stats screen.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.UI.CharacterEvolution;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterTazo
{
    public class CharacterViewModel : InitializableViewModel
    {
        public PropertyBinding<int> QualityIndex;

        public PropertyBinding<int> Level;

        public PropertyBinding<int> EvoLevel;

        public PropertyBinding<bool> Unlocked;

        public PropertyBinding<bool> HasCharacter;

        public PropertyBinding<GICharacter> CharacterGameItem;

        public PropertyBinding<Indexed2DValue> TazoIndex;

        public PropertyBinding<string> GameItemName;

        public PropertyBinding<int> Rarity;

        public PropertyBinding<int> Power;

        public PropertyBinding<CharacterSkinInfo> SkinModel;

        /// <summary>
        /// Kept across SetData calls, so a later invalid id still shows the last valid character.
        /// </summary>
        protected CharacterDataInfo _characterDataInfo { get; private set; }

        [SerializeField] private string _characterNameLocalizationKeySuffix = "_name";

        private CharacterFacade _characterFacade;
        private string _characterId;

        /// <summary>
        /// SetData relies on this facade being resolved here first.
        /// </summary>
        protected override void Initialize()
        {
            _characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
        }

        public override void ResetData(object data)
        {
            base.ResetData(data);
            SetData(data);
        }

        public override void SetData(object data)
        {
            base.SetData(data);

            string id = data as string;
            if (!string.IsNullOrEmpty(id))
            {
                CharacterDataInfo characterDataInfo = _characterFacade.GetCharacterByPlayerItemId(id);
                if (characterDataInfo != null)
                {
                    _characterId = id;
                    _characterDataInfo = characterDataInfo;
                }
            }

            Unlocked.Value = _characterDataInfo != null && _characterDataInfo.Unlocked;

            if (_characterDataInfo == null)
            {
                CharacterGameItem.Value = null;
                HasCharacter.Value = false;
                SkinModel.Value = null;
                return;
            }

            HasCharacter.Value = _characterDataInfo.Unlocked;

            // Holds a localization key rather than the text; a game item named Hero gives
            // Hero_name.
            GameItemName.Value = _characterDataInfo.GameItem.Name + _characterNameLocalizationKeySuffix;
            Rarity.Value = (int)_characterDataInfo.GameItem.Rarity;
            CharacterGameItem.Value = _characterDataInfo.GameItem;
            // The skin index comes from the evolution level when unlocked and from 0 when locked;
            // IsLocked is the inverse of Unlocked.
            SkinModel.Value = new CharacterSkinInfo()
            {
                Character = _characterDataInfo.GameItem,
                SkinId = _characterDataInfo.GameItem.RetrieveSkinIndex(_characterDataInfo.Unlocked ? _characterDataInfo.PlayerItem.EvolutionLevel : 0),
                IsLocked = !_characterDataInfo.Unlocked
            };
            TazoIndex.Value = _characterFacade.GetTazoIndex(_characterDataInfo);

            if (_characterDataInfo.Unlocked)
            {
                EvoLevel.Value = _characterDataInfo.PlayerItem.EvolutionLevel;
                // The player item quality is 1-based and the index 0-based: quality 3 gives index
                // 2.
                QualityIndex.Value = _characterDataInfo.PlayerItem.Quality - 1;
                Level.Value = _characterDataInfo.PlayerItem.Level;
                Power.Value = new LocalTownRaidCharAttribs(_characterDataInfo).Power;
            }
            else
            {
                // Locked characters show zeros, and the quality index -1 is one below the lowest
                // unlocked index.
                EvoLevel.Value = 0;
                QualityIndex.Value = -1;
                Level.Value = 0;
                Power.Value = 0;
            }
        }

        public void GoToStats()
        {
            var collectionFacade = ServiceFactory.Instance.Resolve<CollectionFacade>();
            // _characterId holds the last id that resolved to a character, or null if none ever
            // did.
            collectionFacade.SelectCharacter(_characterId);
            UIManager.Instance.ChangeState("COLLECTION_STATS", _characterId);
        }
    }
}
