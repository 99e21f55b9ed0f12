using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Inventory.Setup
{
	/// <summary>
	/// A made-up inventory for playing without the server: its items, then its buildings.
	/// </summary>
	public class InventorySetup : ScriptableObject
	{
		public List<PlayerItem>         PlayerItems         = new List<PlayerItem>();
		public List<PlayerItemBuilding> PlayerItemBuildings = new List<PlayerItemBuilding>();
	}
}
