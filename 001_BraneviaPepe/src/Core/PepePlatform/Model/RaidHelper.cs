using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Model
{
    /// <summary>
    /// Copies the drops into a read-only list; throws if itemDrops is null.
    /// </summary>
    public class RaidAttackResult
    {
        
        public RaidAttackResult(bool victory, IEnumerable<GIItemDropEntity> itemDrops, int trophyEarned)
        {
            Victory = victory;
            TrophyEarned = trophyEarned;
            ItemDrops = new ReadOnlyCollection<GIItemDropEntity>(itemDrops.ToList());
        }

        public bool Victory { get; private set; }
        public ReadOnlyCollection<GIItemDropEntity> ItemDrops { get; private set; }
        public int TrophyEarned { get; private set; }
    }
    public class EndRaidResult
    {
        /// <summary>
        /// The Crate earned by the raid
        /// </summary>
        public PlayerItemCrate Crate;

        /// <summary>
        /// The crate itemDrops
        /// </summary>
        public List<GIItemDropEntity> ItemDrops; 
        
        /// <summary>
        /// Number of trophies earned
        /// </summary>
        public int Trophies;

        /// <summary>
        /// Flag indicating if the player is already at maximum trophies gained per day
        /// </summary>
        public bool AtRewardLimit;

        /// <summary>
        /// The next time that the limit will be reset (given in Unix Time) 
        /// </summary>
        public long NextRewardReset;

    }
    public abstract class AttackerMessage
    {
        public LocalTownRaidCharAttribs Attacker;
    }
    
    public class NewAttackerMessage : AttackerMessage
    {
    }

    public class AttackerRemovedMessage : AttackerMessage
    {
    }

    /// <summary>
    /// Public fields; nothing here keeps them consistent with one another.
    /// </summary>
    public class TownRaidStatusMessage
    {
        public EPlayerRaidState Status;
        public bool Success;
        public List<GIItemDropEntity> ItemDrops; 
        public int TrophiesEarned;
        public bool AtRewardLimit;
        public long NextRewardReset;
    }
}
