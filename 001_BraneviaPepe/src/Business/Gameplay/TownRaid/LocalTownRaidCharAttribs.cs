/*
 * Raid attributes for a character the player owns. They are built from a PlayerItemCharacter
 * directly or through CharacterDataInfo. Both paths copy level, quality and evolution from the
 * player item, then compute stats and skin.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Frictionless;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Gameplay.TownRaid {
    public class LocalTownRaidCharAttribs : BaseTownRaidCharAttribs {

        /// <summary>
        /// Looks up the GICharacter by the item's ItemId. The second constructor takes it
        /// ready-made from CharacterDataInfo instead.
        /// </summary>
        public LocalTownRaidCharAttribs(PlayerItemCharacter playerItem) : base(
            ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(playerItem.ItemId, GameItemType.Character) as GICharacter) {
            PlayerItemId = playerItem.PlayerItemId;

            SetAttribs(playerItem);
        }

        public LocalTownRaidCharAttribs(CharacterDataInfo charData) : base(charData.GameItem) {
            PlayerItemId = charData.PlayerItem.PlayerItemId;

            SetAttribs(charData.PlayerItem);
        }

        public string PlayerItemId { get; private set; }


        /// <summary>
        /// Level, Quality and Evolution are set first, because UpdateAttributes and UpdateSkin are
        /// fed from these properties and Power reads Evolution.
        /// </summary>
        private void SetAttribs(PlayerItemCharacter playerItem) {
            Level = playerItem.Level;
            Quality = playerItem.Quality;
            Evolution = playerItem.EvolutionLevel;

            UpdateAttributes(playerItem.ItemId, Quality, Level, Evolution);
            UpdateSkin(Evolution);
        }
    }
}
