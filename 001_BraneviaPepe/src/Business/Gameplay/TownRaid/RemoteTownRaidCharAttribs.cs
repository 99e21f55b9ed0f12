/*
 * Raid attributes for an opponent's character, built only from its ID, level, quality and
 * evolution. The matchmaking-defender and campaign-defender constructors forward their fields to
 * the main constructor.
 */
using Frictionless;
using Pepe.Client.Services.Transport.Matchmaking.V1;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;

namespace Branevia.Pepe.Business.Gameplay.TownRaid {
    public class RemoteTownRaidCharAttribs : BaseTownRaidCharAttribs {
        public RemoteTownRaidCharAttribs(string characterId, int level, int quality, int evolution) : base(
            ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(characterId, GameItemType.Character) as GICharacter) {
            // Assigned before UpdateAttributes, because Power is derived from the Evolution
            // property.
            Level = level;
            Quality = quality;
            Evolution = evolution;

            UpdateAttributes(characterId, Quality, Level, Evolution);
            UpdateSkin(Evolution);
        }

        public RemoteTownRaidCharAttribs(TMatchmakingDefender def) : this(def.CharacterId, def.Level, def.Quality, def.Evolution) {
        }

        public RemoteTownRaidCharAttribs(GICampaignDefender def) : this(def.CharacterId, def.Level, def.Quality, def.Evolution) {
        }
    }
}
