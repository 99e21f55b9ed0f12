/*
 * Wraps one defense log entry from either competitive or quick play in a single model shape. Each
 * constructor stores its source item and copies the shared fields into flat properties, so views
 * can read attacker, rewards and results without checking the mode. IsCompetitivePlay and
 * IsQuickPlay tell which source was given.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.UI.BattleLog.Model
{
    public class DefenseLogItemModel
    {
        public PlayerItemCompetitivePlayDefenseLog CompetitivePlayItem { get; private set; }
        public PlayerItemQuickPlayDefenseLog QuickPlayItem { get; private set; }
        
        /// <summary>
        /// The two flags are never both true, because each constructor sets only one of the two
        /// source items.
        /// </summary>
        public bool IsCompetitivePlay => CompetitivePlayItem != null;
        public bool IsQuickPlay => QuickPlayItem != null;

        public DefenseLogItemModel(PlayerItemCompetitivePlayDefenseLog competitivePlayItem)
        {
            // The source is kept so code that needs mode-specific data can still reach it after
            // the shared fields are copied out.
            CompetitivePlayItem = competitivePlayItem;
            AttackerCharacters = CompetitivePlayItem.AttackerCharacters;
            DefenderCharacters = CompetitivePlayItem.DefenderCharacters;
            DefenderRewards = CompetitivePlayItem.DefenderRewards;
            BankId = CompetitivePlayItem.BankId;
            AttackerName = CompetitivePlayItem.AttackerName;
            // AttackerPlayerId is copied only here, so entries built from quick play leave it
            // null.
            AttackerPlayerId = competitivePlayItem.AttackerPlayerId;
            AttackerLevel = CompetitivePlayItem.AttackerLevel;
            AttackerTrophies = CompetitivePlayItem.AttackerTrophies;
            NumberOfStars = CompetitivePlayItem.NumberOfStars;
            EarnedTrophies = CompetitivePlayItem.EarnedTrophies;
        }

        public DefenseLogItemModel(PlayerItemQuickPlayDefenseLog quickPlayItem)
        {
            QuickPlayItem = quickPlayItem;
            AttackerCharacters = QuickPlayItem.AttackerCharacters;
            DefenderCharacters = QuickPlayItem.DefenderCharacters;
            DefenderRewards = QuickPlayItem.DefenderRewards;
            BankId = QuickPlayItem.BankId;
            AttackerName = QuickPlayItem.AttackerName;
            AttackerLevel = QuickPlayItem.AttackerLevel;
            AttackerTrophies = QuickPlayItem.AttackerTrophies;
            NumberOfStars = QuickPlayItem.NumberOfStars;
            EarnedTrophies = QuickPlayItem.EarnedTrophies;
        }
        
        public IEnumerable<PlayerCharacterSnapshot> AttackerCharacters { get; set; }
        public IEnumerable<PlayerCharacterSnapshot> DefenderCharacters { get; set; }
        public IEnumerable<GIItemDropEntity> DefenderRewards { get; set; }
        /// <summary>
        /// BankId and AttackerPlayerId can be set only by the constructors, while the other copied
        /// fields stay publicly writable.
        /// </summary>
        public string BankId { get; private set; }
        public string AttackerName { get; set; }
        public int AttackerLevel { get; set; }
        public int AttackerTrophies { get; set; }
        public int NumberOfStars { get; set; }
        public int EarnedTrophies { get; set; }
        public string AttackerPlayerId { get; private set; }
    }
}
