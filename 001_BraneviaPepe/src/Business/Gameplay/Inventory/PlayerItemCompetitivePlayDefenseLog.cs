/*
 * Records one defense of the player's bank in CompetitivePlay, built from the server's
 * TPlayerCompetitivePlayDefenseLogEntry. It holds the attacker's details, the stars, the trophies
 * earned, the rewards, and snapshots of both sides' characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Player.Item.BattleLog;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// One attack on the player's bank in CompetitivePlay: who attacked with which characters, against
    /// which defenders, and what the defenders earned.
    /// </summary>
    [Serializable]
    public class PlayerItemCompetitivePlayDefenseLog : PlayerItem
    {
        public string AttackerPlayerId;
        public int NumberOfStars;
        public int AttackerLevel;
        public string AttackerName;
        public int AttackerTrophies;
        public int EarnedTrophies;
        public string BankId;
        public long CreatedOn;
        public IEnumerable<GIItemDropEntity> DefenderRewards;
        public IEnumerable<PlayerCharacterSnapshot> AttackerCharacters;
        public IEnumerable<PlayerCharacterSnapshot> DefenderCharacters;

        public PlayerItemCompetitivePlayDefenseLog()
        {
            Type = EPlayerItemType.CompetitivePlayDefenseLog;
        }

        /// <summary>
        /// PlayerItemId is the only base field taken; ItemId, Quantity and ClientData keep their
        /// defaults.
        /// </summary>
        public PlayerItemCompetitivePlayDefenseLog(TPlayerCompetitivePlayDefenseLogEntry obj) : this()
        {
            PlayerItemId = obj.Id;
            AttackerPlayerId = obj.AttackerPlayerId;
            NumberOfStars = obj.NumberOfStars;
            AttackerLevel = obj.AttackerLevel;
            AttackerName = obj.AttackerName;
            AttackerTrophies = obj.AttackerTrophies;
            EarnedTrophies = obj.EarnedTrophies;
            BankId = obj.BankId;
            CreatedOn = obj.CreatedOn;
            // ToList builds each collection right away, so the wrappers are made once and the
            // server lists are not read again later.
            DefenderRewards = obj.DefenderReward.Select(i => new GIItemDropEntity(i)).ToList();
            AttackerCharacters = obj.AttackerCharacters.Select(i => new PlayerCharacterSnapshot(i)).ToList();
            DefenderCharacters = obj.DefenderCharacters.Select(i => new PlayerCharacterSnapshot(i)).ToList();
        }
    }
}
