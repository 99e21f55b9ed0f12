/*
 * Inventory item describing one defense: stars, attacker level and name, bank id, creation time,
 * defender rewards and character snapshots for both sides. It is built either empty or from a
 * transport TPlayerDefenseLogEntry, and Copy refreshes an existing instance from another defense
 * log.
 */
using System.Collections.Generic;
using System.Linq;

using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

using Pepe.Client.Services.Transport.Data.Player.Item.BattleLog;


namespace Branevia.Pepe.Business.Gameplay.Inventory {

	[System.Serializable]
	public class PlayerItemDefenseLog : PlayerItem{

		public PlayerItemDefenseLog () {
			Type = EPlayerItemType.DefenseLog;
		}

		public PlayerItemDefenseLog (TPlayerDefenseLogEntry obj) {
			Type = EPlayerItemType.DefenseLog;
			PlayerItemId = obj.Id;
			NumberOfStars = obj.NumberOfStars;
			AttackerLevel = obj.AttackerLevel;
			AttackerName = obj.AttackerName;
			BankId = obj.BankId;
			CreatedOn = obj.CreatedOn;
			// These Select calls are deferred, so each enumeration creates new wrapper objects
			// from the transport lists, which stay referenced.
			DefenderRewards = obj.DefenderReward.Select(i => new GIItemDropEntity(i));
			AttackerCharacters = obj.AttackerCharacters.Select(i => new PlayerCharacterSnapshot(i));
			DefenderCharacters = obj.DefenderCharacters.Select(i => new PlayerCharacterSnapshot(i));
		}

		public override void Copy( PlayerModel src ) {
			var entity = src as PlayerItemDefenseLog;
			// A source of another type is ignored silently and leaves this instance unchanged,
			// whereas PlayerItemPaymentCounter throws in this case.
			if ( entity == null ){
				return;
			}
			base.Copy(src);
			PlayerItemId = entity.PlayerItemId;
			NumberOfStars = entity.NumberOfStars;
			AttackerLevel = entity.AttackerLevel;
			AttackerName = entity.AttackerName;
			BankId = entity.BankId;
			CreatedOn = entity.CreatedOn;
			// The three sequences are shared with the source by reference, not copied element by
			// element.
			DefenderRewards = entity.DefenderRewards;
			AttackerCharacters = entity.AttackerCharacters;
			DefenderCharacters = entity.DefenderCharacters;
		}

		public int NumberOfStars;
		public int AttackerLevel;
		public string AttackerName;
		public string BankId;
		public long CreatedOn;
		public IEnumerable<GIItemDropEntity> DefenderRewards;
		public IEnumerable<PlayerCharacterSnapshot> AttackerCharacters;
		public IEnumerable<PlayerCharacterSnapshot> DefenderCharacters;
	}
}
