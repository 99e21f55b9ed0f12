/*
 * Plain data for a level-up: the experience item, newly unlocked regions and buildings, item
 * drops, and the action points before and after.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Facade {
    public class LevelUpMessage {
        public PlayerItemExperience Experience;
        public List<PlayerItem> NewRegions {
            set;
            get;
        }
        public List<PlayerItemBuildingBank> NewBuildings {
            set;
            get;
        }
        public List<GIItemDropEntity> ItemDrops;
        public int PreviousActionPoints;
        public int CurrentActionPoints;
    }
}
