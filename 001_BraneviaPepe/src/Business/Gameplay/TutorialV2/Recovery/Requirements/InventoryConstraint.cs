/*
 * Compares how much of a named item the player holds against Quantity, using a More, Less or
 * equality test. IsSatisfied resolves the name to a catalogue item through the game item facade,
 * fetches the player's item by that item's Id from the inventory facade, and reads the value
 * through the overridable GetPlayerItemValue.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Frictionless;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery.Requirements
{
	[Serializable]
	public class InventoryConstraint : BaseRequirementConstraint
	{
		public string                    ItemName;
		public EValidatorComparisonType    ComparisonType;
		public int                       Quantity;

		/// <summary>
		/// Quantity 5 with More passes at 6 but not at 5. Comparisons other than More or Less
		/// require equality.
		/// </summary>
		private bool MeetRequirement(long playerValue)
		{
			switch (ComparisonType)
			{
				case EValidatorComparisonType.More:
					return playerValue > Quantity;
				case EValidatorComparisonType.Less:
					return playerValue < Quantity;
				default:
					return playerValue == Quantity;
			}
		}
		
		public override void SetData(string data)
		{
			InventoryConstraint requirement = Deserialize<InventoryConstraint>(data);

			if(requirement == null)
			{
				return;
			}

			ItemName           = requirement.ItemName;
			Quantity           = requirement.Quantity;
			ComparisonType     = requirement.ComparisonType;
		}

		/// <summary>
		/// An item the player does not own counts as 0, so Less with Quantity 1 passes for an
		/// unowned item. Subclasses can override this to compare a different value.
		/// </summary>
		protected virtual long GetPlayerItemValue(PlayerItem playerItem)
		{
			return playerItem == null ? 0 : playerItem.Quantity;
		}
		
		public override bool IsSatisfied()
		{
			if (!base.IsSatisfied())
			{
				return false;
			}
			
			var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();

			GIBaseItem itemConfig = gameItemFacade.GetGameItemByName(ItemName, GameItemType.Unknown);
			// A name the catalogue does not know fails outright, even for a Less test or a test
			// for equality with zero.
			if (itemConfig == null)
			{
				return false;
			}

			var inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();

			PlayerItem playerItem = inventoryFacade.GetItem(itemConfig.Id);
			long playerItemValue = GetPlayerItemValue(playerItem);
			
			return MeetRequirement(playerItemValue);
		}
	}
}
