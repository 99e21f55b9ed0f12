using System;
using JetBrains.Annotations;
using Branevia.UI.Base;
using Frictionless;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery.Requirements
{
	/// <summary>
	/// Recovery condition on the player's exact level.
	/// </summary>
	[Serializable]
	public class PlayerLevelConstraint : BaseRequirementConstraint
	{
		public int Level;
		public bool UpgradeValidation;
		public PlayerLevelConstraint() { }

		public override void SetData(string data)
		{
			PlayerLevelConstraint requirement = Deserialize<PlayerLevelConstraint>(data);
			
			if(requirement == null)
			{
				return;
			}
			
			Level = requirement.Level;
			UpgradeValidation = requirement.UpgradeValidation;
		}
		
		/// <summary>
		/// True while the level-up popup state is among the UI manager's current states.
		/// </summary>
		private bool OnLevelUp()
		{
			var states = UIManager.Instance.CurrentStates;

			foreach (string state in states)
			{
				if (string.Equals(state, "LEVEL_UP_POPUP"))
				{
					return true;
				}
			}

			return false;
		}

		/*
		 * When it's upgrade, the level has already been updated before the level up animation start
		 * so we need to manually check if it's upgrade or not.
		 */
		public override bool IsSatisfied()
		{
			if (!base.IsSatisfied())
			{
				return false;
			}
			
			InventoryFacade inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();

			// When XP is below the target, the level counter has already moved on. Required 4
			// therefore matches level 5, but only while the popup is showing.
			if (UpgradeValidation && inventoryFacade.PlayerExperience.CurrentLevelXp < inventoryFacade.PlayerExperience.TargetLevelXp)
			{
				//Why plus 1, becuse lvl has already been updated
				return inventoryFacade.PlayerExperience.Level == Level + 1 && OnLevelUp();
			}

			return inventoryFacade.PlayerExperience.Level == Level;
		}
	}
}
