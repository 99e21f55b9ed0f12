using UnityEngine;
using Branevia.Pepe.Business.Gameplay.Inventory;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Characters
{
	/// <summary>
	/// Runtime data that links a character's player item to its scene object, controller and spawn
	/// location.
	/// </summary>
	public class CityCharacter
	{
		// item of character this character belongs to
		public PlayerItem PlayerItem;

		// new character game object instance
		public GameObject GameObject;
		

		// the controller
		public CityCharacterControl Control;

		// loading object
		public GameObject LoadingObject;

		// spawn point
		public Transform SpawnPoint;
	}
}
