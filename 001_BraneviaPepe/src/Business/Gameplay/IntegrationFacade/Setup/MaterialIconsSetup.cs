/*
 * Unity asset that maps material ids to icon sprites, with DefaultIcon available as a fallback
 * sprite.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade.Setup {
	[System.Serializable]
	public class MaterialIcon {
		public string Name;
		public string MaterialId;
		public Sprite Icon;
	}

	public class MaterialIconsSetup : ScriptableObject {
		public Sprite DefaultIcon;
		public List<MaterialIcon> Materials = new List<MaterialIcon>();
	}
}
