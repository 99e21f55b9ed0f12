/*
 * Tracks how many of one potion the player has allocated on the XP screen. The inventory quantity
 * is looked up lazily, and the allocated count is subtracted from it to give the available amount.
 * The icon is loaded once, on first access. AllocateOne adds one only when stock remains and
 * raises the allocate message. ResetAllocation clears the count and the disabled flag.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI.CharacterStats.Messages;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterStats.Model
{
	public class CharacterXpPotionModel
	{
		private PlayerItem _playerItem;
		public readonly GIPotion GameItem;
		private Sprite _icon;
		
		public CharacterXpPotionModel(GIPotion gameItem)
		{
			GameItem = gameItem;
		}

		public Sprite Icon
		{
			get
			{
				return _icon ??
				       (_icon = ServiceFactory.Instance.Resolve<AssetFacade>().
					       GetGameItemSetupIconById(GameItem.Id, AssetFacade.EIconType.Regular));
			}
		}

		public int XpValue { get { return GameItem.ExperiencePoints; }}
		public int AllocatedAmount { get; private set; }
		public int AvailableAmount { get { return InventoryAmount - AllocatedAmount; } }
		public int InventoryAmount 
		{
			get
			{
				// The player item is cached only once a lookup succeeds, so a null result is
				// looked up again on each read, and its quantity is read live. Example: quantity 3
				// with 1 allocated gives 2 available.
				if (_playerItem == null)
					_playerItem = ServiceFactory.Instance.Resolve<InventoryFacade>().GetItem(GameItem.Id);
				return _playerItem != null ? _playerItem.Quantity : 0;
			}
		}

		public bool Disabled { get; private set; }

		public void DisablePotion()
		{
			Disabled = true;
		}

		public void ResetAllocation()
		{
			Disabled = false;
			AllocatedAmount = 0;
		}
		
		public void AllocateOne()
		{
			if (AvailableAmount > 0)
			{
				AllocatedAmount++;
				Branevia.Messaging.MessageRouter.RaiseMessage(new CharacterStatsAllocatePotion());
			}
		}

		/// <summary>
		/// Orders potions by ascending XP value. Example: 100 against 500 gives -1, and equal
		/// values give 0.
		/// </summary>
		public static int XpComparer(CharacterXpPotionModel x, CharacterXpPotionModel y)
		{
			if (x.XpValue < y.XpValue)
				return -1;
			return x.XpValue > y.XpValue ? 1 : 0;
		}
	}
}
