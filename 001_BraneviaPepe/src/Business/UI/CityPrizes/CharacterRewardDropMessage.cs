/*
 * A reward-drop message that also carries a character id. CityPrizeGenericViewModel passes that id
 * to CityFacade.GetEntity to find where the prizes appear.
 */
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.UI.CityPrizes
{
    public class CharacterRewardDropMessage : RewardDropMessage
    {
        public readonly string CharacterId;

        public CharacterRewardDropMessage(string rewardId, List<GIItemDropEntity> obj, string characterId)
            : base(rewardId, obj)
        {
            CharacterId = characterId;
        }
    }
}
