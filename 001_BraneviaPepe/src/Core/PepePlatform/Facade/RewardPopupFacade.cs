/*
 * Builds the data for the store rewards popup from a list of dropped items and opens it by
 * switching the UI manager to STORE_REWARDS_POPUP with that data as context. Each drop is looked
 * up in the game item catalogue and sorted into a character entry or a material entry, and a
 * character piece is shown against the character it belongs to. Character entries combine the
 * localized name, an unlock or rank-up label and the pieces still needed, all read from the
 * character facade.
 */
using System.Collections;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.UI.Store.V2;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Frictionless;
using Branevia.DataStructures;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public class RewardPopupFacade
    {
        /// <summary>
        /// Keys for the character labels; the max-rank key also supplies the pieces-required text
        /// when the count is negative.
        /// </summary>
        private const string _storeRewardRankUpLocalizationKey = "store_reward_character_rank_up";
        private const string _storeRewardUnlockLocalizationKey = "store_reward_character_unlock";
        private const string _storeRewardMaxRankLocalizationKey = "char_screen_rank_max";

        private readonly CharacterFacade _characterFacade;
        private readonly GameItemFacade _gameItemFacade;
        private readonly LocalizationService _localizationService;

        public RewardPopupFacade(CharacterFacade characterFacade, GameItemFacade gameItemFacade, AssetFacade assetFacade,
            LocalizationService localizationService)
        {
            _characterFacade = characterFacade;
            _gameItemFacade = gameItemFacade;
            _localizationService = localizationService;
        }

        /// <summary>
        /// purchasedItems must not be null; an empty list still opens the popup with no characters
        /// or materials.
        /// </summary>
        public void ShowStoreRewardsPopup(string title, List<GIItemDropEntity> purchasedItems, string rewardId)
        {
            ChangeUIStateSendingContext(GetPurchasedData(title, purchasedItems, rewardId));
        }

        private void ChangeUIStateSendingContext(object context)
        {
            UIManager.Instance.ChangeState("STORE_REWARDS_POPUP", context);
        }
        
        public StorePurchasedItemGroupData GetPurchasedData(string title, List<GIItemDropEntity> purchasedItems, string rewardId)
        {
            // Both lists come from PooledList.Get and are disposed when the using blocks end,
            // right after the group data is constructed.
            using (PooledList<StorePurchasedCharacterData> characters = PooledList<StorePurchasedCharacterData>.Get())
            using (PooledList<StorePurchasedMaterialData> materials = PooledList<StorePurchasedMaterialData>.Get())
            {
                for (int i = 0; i < purchasedItems.Count; i++)
                {
                    GIItemDropEntity itemDrop = purchasedItems[i];
                    AddIntoPurchasedList(itemDrop.ItemId, itemDrop.Amount, characters, materials);
                }
                // The second constructor argument is always false on this path.
                return new StorePurchasedItemGroupData(title, false, characters, materials, rewardId);
            }
        }

        private void AddIntoPurchasedList(string itemId, int amount, ICollection<StorePurchasedCharacterData> characters,
            ICollection<StorePurchasedMaterialData> materials)
        {
            // GICharacter is checked before GICharacterPiece; anything else, including a null
            // lookup result, falls to the materials branch.
            GIBaseItem gameItem = _gameItemFacade.GetGameItemById<GIBaseItem>(itemId);
            if (gameItem is GICharacter character)
            {
                characters.Add(GetPurchasedCharacterData(character, amount));
            }
            else if (gameItem is GICharacterPiece piece)
            {
                // A piece is shown as its owning character, with the drop amount as pieces
                // received, e.g. 10 pieces give one character entry with PiecesReceived 10.
                character = _gameItemFacade.GetGameItemById<GICharacter>(piece.CharacterId);
                characters.Add(GetPurchasedCharacterData(character, amount));
            }
            else
            {
                materials.Add(GetPurchasedMaterialData(gameItem, amount));
            }
        }

        private StorePurchasedCharacterData GetPurchasedCharacterData(GICharacter character, int amount)
        {
            CharacterDataInfo characterDataInfo = _characterFacade.GetCharacterByGameItemId(character.Id);
            string characterName = _localizationService.GetLocalizedCharacterName(character.Name);
            // CanUnlock takes precedence over CanUpgradeQuality; when neither holds the label is
            // empty.
            string unlockOrActivate = characterDataInfo.CanUnlock
                ? _localizationService.Localize(_storeRewardUnlockLocalizationKey)
                : characterDataInfo.CanUpgradeQuality
                    ? _localizationService.Localize(_storeRewardRankUpLocalizationKey)
                    : string.Empty;
            // An unlocked character counts pieces to the next quality, a locked one pieces to
            // unlock.
            int piecesToNextRarity = characterDataInfo.Unlocked
                ? characterDataInfo.PiecesToUpgradeQuality()
                : characterDataInfo.PiecesToUnlock();
            // A negative count shows the localized max-rank text instead of a number, e.g. 12
            // shows "12" while -1 shows the max-rank label; PiecesRequired keeps the raw value
            // either way.
            string piecesRequiredMsg = piecesToNextRarity >= 0
                ? piecesToNextRarity.ToString()
                : _localizationService.Localize(_storeRewardMaxRankLocalizationKey);

            StorePurchasedCharacterData characterData = new StorePurchasedCharacterData
            {
                Character = character,
                CharacterName = characterName,
                Rarity = (int)characterDataInfo.GameItem.Rarity,
                PiecesReceived = amount,
                PiecesOwned = characterDataInfo.Pieces,
                PiecesRequired = piecesToNextRarity,
                PiecesRequiredMessage = piecesRequiredMsg,
                UnlockOrActivateMessage = unlockOrActivate,
            };
            return characterData;
        }

        private StorePurchasedMaterialData GetPurchasedMaterialData(GIModel material, int amount)
        {
            StorePurchasedMaterialData materialData = new StorePurchasedMaterialData
            {
                MaterialGameItem = material,
                Amount = amount
            };
            return materialData;
        }
    }
}
