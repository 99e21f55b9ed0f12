using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Inventory.Setup
{
	/// <summary>
	/// Made-up characters that replace the plain character entries of an InventorySetup.
	/// </summary>
	public class PlayerFakeCharactersCollection : ScriptableObject
	{
		public List<PlayerItemCharacter> PlayerItems = new List<PlayerItemCharacter>();
	}
}
